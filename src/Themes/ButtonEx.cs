using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PC8824.Themes
{
    /// <summary>
    /// A button that shows an icon with its content; Themes/Generic.xaml gives its look.
    /// </summary>
    public class ButtonEx : Button
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(ButtonEx));

        static ButtonEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonEx), new FrameworkPropertyMetadata(typeof(ButtonEx)));
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
