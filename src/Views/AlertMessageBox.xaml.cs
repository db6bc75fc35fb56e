/*
 * WPF alert window that displays text centered and topmost, and closes when OK is clicked.
 */
using System.Windows;

namespace PC8824.Views
{
    public partial class AlertMessageBox : Window
    {
        public AlertMessageBox()
        {
            InitializeComponent();
        }

        public void ShowCustomMessageBox(string message)
        {
            MessageContent.Text = message;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            this.Topmost = true; // 使窗口始终显示在最前面

            // Show returns immediately, unlike ShowDialog, so the caller keeps running while the
            // alert stays open.
            this.Show();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); // 关闭窗口
        }
    }
}
