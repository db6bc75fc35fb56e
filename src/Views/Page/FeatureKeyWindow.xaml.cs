/*
 * Dials a feature code: the trimmed text must pass StringUtils.CheckFeatureKeyNum and map to keys
 * through CharToDigButtons, or an error toast appears.
 */
using System.Windows;
using PC8824.Utils;

namespace PC8824.Views.Page
{
    /// <summary>
    /// Dials a feature code typed by the user, such as "F27".
    /// </summary>
    public partial class FeatureKeyWindow : Window
    {
        public FeatureKeyWindow()
        {
            InitializeComponent();
        }

        private void Btn_Dial_Click(object sender, RoutedEventArgs e)
        {
            string code = FeatureCodeBox.Text.Trim();
            AutoCallUtils autoCall = new AutoCallUtils();
            // CharToDigButtons runs only after the format check passes, and DialNumber is called
            // on the same instance only when it returns true; empty text stops at the length test.
            if (code.Length > 0 && StringUtils.CheckFeatureKeyNum(code) && autoCall.CharToDigButtons(code))
            {
                LogUtils.LogInfo("Dial feature code " + code);
                autoCall.DialNumber(250);
            }
            else
            {
                StringUtils.ToastShow((string)FindResource("Feature_Key_Error"), (string)FindResource("Error"));
            }
        }
    }
}
