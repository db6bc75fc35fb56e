/*
 * Exposes a missed-call count for binding, read once from ekt_decode.no_answer_cnt in the
 * constructor. Later changes reach the view only through the MissCallNumber setter.
 */
using System.Windows;


namespace PC8824.ViewModel.PageViewModel
{
    class MissedCallNotifyViewModel:GalaSoft.MvvmLight.ViewModelBase
    {
        private int missCallNumber = 0;


        public MissedCallNotifyViewModel() {
            MissCallNumber = ekt_decode.no_answer_cnt;
        }

        public int MissCallNumber
        {
            get { return missCallNumber; }
            set
            {
                if (missCallNumber != value)
                {
                    missCallNumber = value;
                    RaisePropertyChanged("MissCallNumber");
                }
            }
        }
    }
}
