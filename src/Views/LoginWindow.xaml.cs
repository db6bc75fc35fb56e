/*
 * Login window that uses LoginViewModel as its binding source and prefills the MAC field, either
 * from the first entry of Constants.AuthMacAddress or from the saved combo box selection. When the
 * server IP or port field loses focus, a non-empty invalid entry triggers a toast message. Closing
 * the window only hides it. When the Keyboard_Events setting is on at construction, Enter either
 * runs the connect command or hides the window, and Escape hides it.
 */
using PC8824.Properties;
using PC8824.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace PC8824.Views
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            this.DataContext = new ViewModel.LoginViewModel();
            // In automatic mode, the first authorised address is always used, with dashes replaced
            // by colons so it matches the colon-separated form shown in the field.
            if (Settings.Default.IsMacAuto)
            {
                Mac_Content.Text = Constants.AuthMacAddress[0].Replace("-", ":");
                LogUtils.LogInfo("推荐的mac为:"+Mac_Content.Text);
            }
            else
            {

                // Otherwise a saved selection takes priority. An empty or null saved value falls
                // back to the same first address as in automatic mode.
                if (!String.IsNullOrEmpty(Settings.Default.ComboBoxSelectedItem))
                {
                    Mac_Content.Text = Settings.Default.ComboBoxSelectedItem;
                }
                else
                {
                    Mac_Content.Text = Constants.AuthMacAddress[0].Replace("-", ":");
                }
                LogUtils.LogInfo("推荐地址为" + Mac_Content.Text);
            }
            this.ip_Content.LostFocus += ServerIP_LostFocus;
            this.port_Content.LostFocus += ServerPort_LostFocus;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The setting is read only once, here. Changing it later has no effect on a window
            // that already exists.
            if (Settings.Default.Keyboard_Events)
            {
                this.PreviewKeyDown += new KeyEventHandler(Window_PreviewKeyDown);
            }
        }


        private void ServerPort_LostFocus(object sender, RoutedEventArgs e)
        {
            string str = port_Content.Text;
            // Empty input is deliberately not reported, so leaving the field blank raises no
            // toast. Only non-empty text that IsLegalPort rejects triggers one.
            if (!UrlVerifyUtils.IsLegalPort(str) && !String.IsNullOrEmpty(str))
            {
                StringUtils.ToastShow((string)FindResource("Port_Input_Error"));
            }
        }


        private void ServerIP_LostFocus(object sender, RoutedEventArgs e)
        {
            string str = ip_Content.Text;
            if (!UrlVerifyUtils.IsLegalIpOrDomain(str) && !String.IsNullOrEmpty(str))
            {
                StringUtils.ToastShow((string)FindResource("Ip_Input_Error"));

            }

        }

        /// <summary>
        /// Cancelling the close keeps this window instance alive, so it can be shown again later
        /// with its fields still filled.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // 阻止窗口关闭
            e.Cancel = true;
            // 隐藏窗口
            this.Hide();
        }
        /// <summary>
        /// Enter while disconnected runs the connect command only if CanExecute allows it, and
        /// otherwise leaves the key unhandled. Enter while connected just hides the window.
        /// </summary>
        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (!SocketUtils.socket_connected)
                {

                    if (this.btn_Connect.Command.CanExecute(null))
                    {
                        this.btn_Connect.Command.Execute(null);
                        e.Handled = true;
                    }
                    else
                        return;
                }
                else
                {
                    this.Hide();
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Escape)
            {
                this.Hide();
            }
        }
    }
}
