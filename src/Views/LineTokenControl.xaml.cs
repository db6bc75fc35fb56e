/*
 * Edits a token and three notification switches, keeps them in user settings and sends them over
 * SocketUtils. Window_Loaded fills the controls from the saved settings. SaveData saves the token
 * and sends its trimmed UTF-8 bytes as a LINE_TOKEN event message. The SendEventStatus handler
 * copies the checkbox states into fields and settings, then the parameterless overload reads those
 * fields and sends them as a LINE_PUSH_CONDITION message. The static LineTokenValue holds the last
 * token set by Show or SaveData.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using log4net.Plugin;
using PC8824.Model;
using PC8824.Utils;
using PC8824.Views.Page;
using static PC8824.Model.MessageBoxInfo;

namespace PC8824.Views
{
    /// <summary>
    /// Interaction logic for LineTokenControl.xaml
    /// </summary>
    public partial class LineTokenControl : UserControl
    {
        public LineTokenControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The parameterless SendEventStatus reads these fields, so they must be filled from the
        /// checkboxes before it runs.
        /// </summary>
        private bool SystemBootChecked = false;
        private bool MissedCallNotificationChecked = false;
        private bool OfflineNotificationChecked = false;

        /// <summary>
        /// Static, so every instance of the control shares this value.
        /// </summary>
        public static string LineTokenValue = "";

        public void Show()
        {
            // With an empty password box, nothing is stored and no window opens.
            if (!string.IsNullOrEmpty(LineToken.Password))
            {
                LineTokenValue = LineToken.Password;
                var exitAppWindow = new ExitAppWindow(LineTokenWindow);
                exitAppWindow.Show();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Properties.Settings.Default.LineToken))
            {
                LineToken.Password = Properties.Settings.Default.LineToken;
            }
            SystemBoot.IsChecked = Properties.Settings.Default.SystemBoot_Status;
            MissedCall.IsChecked = Properties.Settings.Default.MissedCall_Status;
            OfflineNotification.IsChecked = Properties.Settings.Default.OfflineNotification_Status;
        }

        private void ShowButton_Click(object sender, RoutedEventArgs e)
        {
            
            if (LineToken.Password.Length == 0)
            {
                
            }
            else
            {
                Show();
            }


        }

        private void SaveData(object sender, RoutedEventArgs e)
        {

            // NetworkCredential turns the SecurePassword into a plain string. An empty box gives
            // "", which takes the error branch.
            var password = new System.Net.NetworkCredential(string.Empty, LineToken.SecurePassword).Password;
            var alertMessageBox = new AlertMessageBox();
            if (password != "")
            {
                LineTokenValue = password;
                Properties.Settings.Default.LineToken = password;
                Properties.Settings.Default.Save();
                // The saved token keeps surrounding spaces, but the sent bytes are trimmed. For
                // example, " abc " is saved as typed and sent as 3 bytes. The length passed is a
                // byte count, so a non-ASCII character counts as more than one.
                var tokenBytes = System.Text.Encoding.UTF8.GetBytes(password.Trim());
                var sent = SocketUtils.SendEvtInfoMessage("LINE_TOKEN",
                    tokenBytes.Length, tokenBytes);
                LogUtils.LogInfo("发送Line_Token");
                // The success alert appears only when the send reports true. The log lines run
                // either way.
                if (sent)
                {
                    LogUtils.LogInfo("LineToken Sent Success!!!");
                    alertMessageBox.ShowCustomMessageBox((string)Application.Current.FindResource("Update_Success"));
                }

                LogUtils.LogInfo("User Update LineToken");
            }
            else
            {
                alertMessageBox.ShowCustomMessageBox((string)Application.Current.FindResource("Line_Token_Error"));
            }
        }

        private void SendEventStatus(object sender, RoutedEventArgs e)
        {
            // .Value needs each checkbox to be non-null, meaning not in the indeterminate state.
            SystemBootChecked = SystemBoot.IsChecked.Value;
            MissedCallNotificationChecked = MissedCall.IsChecked.Value;
            OfflineNotificationChecked = OfflineNotification.IsChecked.Value;


            Properties.Settings.Default.SystemBoot_Status = SystemBootChecked;
            Properties.Settings.Default.MissedCall_Status = MissedCallNotificationChecked;
            Properties.Settings.Default.OfflineNotification_Status = OfflineNotificationChecked;
            Properties.Settings.Default.Save();

            // The fields were set just above, and this overload reads them.
            SendEventStatus();
        }

        private void SendEventStatus()
        {
            // Only the first three bytes are set. The other five stay zero and are sent as well.
            var conditions = new byte[8];
            
            // Adding 48 gives ASCII '0' or '1'. The byte order is boot, offline, missed call. For
            // example, boot on, offline off and missed call on gives 49, 48, 49 followed by five
            // zeros.
            conditions[0] = (byte)((SystemBootChecked ? 1 : 0) + 48);
            conditions[1] = (byte)((OfflineNotificationChecked ? 1 : 0) + 48);
            conditions[2] = (byte)((MissedCallNotificationChecked ? 1 : 0) + 48);

            var sent = SocketUtils.SendEvtInfoMessage("LINE_PUSH_CONDITION", conditions.Length, conditions);
            LogUtils.LogInfo("发送LineToken事件");
            if (sent)
            {
                var alertMessageBox = new AlertMessageBox();
                alertMessageBox.ShowCustomMessageBox((string)Application.Current.FindResource("Update_Success"));
               
            }

            // The bytes are logged as numbers in boot, missed call, offline order, which differs
            // from the order in which they are sent.
            LogUtils.LogInfo("你选择设置的line Token Event 为" + conditions[0].ToString() + "\t" + conditions[2].ToString() + "\t" + conditions[1].ToString());
        }
    }
}
