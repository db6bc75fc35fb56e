/*
 * Holds two slider values for binding and does nothing else with them.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using PC8824.Utils;
using PC8824.Model;

namespace PC8824.ViewModel
{
    public class RingSettingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public RingSettingViewModel() {
        
        }
        private double sliderMircoValue;
        public double SliderMircoValue
        {
            get { return sliderMircoValue; }
            set
            {
                // The doubles are compared exactly, so any different value raises PropertyChanged
                // and assigning the same value raises none. Both values start at 0, and
                // SliderRingValue follows the same rule.
                if (sliderMircoValue != value)
                {
                    sliderMircoValue = value;
                    RaisePropertyChanged("SliderMircoValue");
                }
            }
        }

        private double sliderRingValue;
        public double SliderRingValue
        {
            get { return sliderRingValue; }
            set
            {
                if (sliderRingValue != value)
                {
                    sliderRingValue = value;
                    RaisePropertyChanged("SliderRingValue");
                }
            }
        }

    }
}
