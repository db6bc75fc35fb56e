/*
 * Lets the user rename the button held in MainWindow.CurrentRightButton, or restore its default
 * number when the input is left blank, then saves the data and logs the change. When the
 * Keyboard_Events setting is on, Enter in the input box confirms and Escape cancels.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PC8824.Utils;


namespace PC8824.Views
{
    /// <summary>
    /// DialogWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DialogWindow : Window
    {

        /// <summary>
        /// Static, so it refers to the text box of the most recently constructed dialog; each new
        /// instance overwrites it.
        /// </summary>
        public static System.Windows.Controls.TextBox? input_Box;


        public DialogWindow()
        {
            InitializeComponent();
            input_Box = inputBox;

            WindowStartupLocation = WindowStartupLocation.CenterOwner; // 设置为父窗口的中心
            // The setting is read only here, so changing it later does not affect a dialog that is
            // already open.
            if (Properties.Settings.Default.Keyboard_Events)
            {
                PreviewKeyDown += Window_PreviewKeyDown;
            }

        }


        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            string inputText = inputBox.Text;
            // With no current button, confirming does nothing and the dialog stays open.
            if (MainWindow.CurrentRightButton != null)
            {
                if (inputText == "")//恢复默认字符
                {
                    string desiredText = MainWindow.CurrentRightButton.Name;
                    // Blank input restores the key's number on this page from the digits of the
                    // button's name, e.g. "Dss_12_Content" gives "12" on page 1 and "36" on page 2.
                    MainWindow.CurrentRightButton.Content = (int.Parse(new string(desiredText.Where(char.IsDigit).Take(6).ToArray())) + (Constants.CurrentFeatureKeyIndex - 1) * 24).ToString();
                    // The reset path closes with DialogResult false, yet the save and logging
                    // below still run.
                    CancelButton_Click(null, null);
                }
                else
                {
                    MainWindow.CurrentRightButton.Content = inputText; // 设置按钮上的文本
                    MainWindow.CurrentRightButton.ToolTip = inputText; // 鼠标悬停时看到完整字符
                    DialogResult = true; // 设置对话框的结果为 true
                }
                SavaDataUtils.SaveDssDate();
                LogUtils.LogInfo("DSS 的讯息被保存");
                // On a reset this logs the empty input, not the restored number.
                LogUtils.LogInfo("保存的讯息为：" + MainWindow.CurrentRightButton.Name + ":" + inputText);
            }

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false; // 关闭对话框
        }

        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {

                // Enter pressed while another element has focus is left unhandled here.
                if (Keyboard.FocusedElement == inputBox)
                {
                    ConfirmButton_Click(null, null);
                    e.Handled = true; // 防止事件进一步传播
                }

            }

            if (e.Key == Key.Escape)
                CancelButton_Click(null, null);


        }

    }
}
