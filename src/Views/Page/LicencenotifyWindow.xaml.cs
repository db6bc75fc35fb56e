/*
 * Shows license entries from the saved settings in a small window at the bottom-right of the work
 * area. The user can dismiss it permanently or snooze it. The constructor fills the text and hooks
 * Loaded, which places the window once its size is known. "Never" closes the window and stores 0
 * in License_Timestamp. The snooze button hides the window, stores a future timestamp, waits
 * License_Notify_Time minutes, resets the timestamp to 0 and shows the window again.
 */
using PC8824.Utils;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PC8824.Views.Page
{
    /// <summary>
    /// LicenceNotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LicenceNotifyWindow : Window
    {
        public LicenceNotifyWindow()
        {
            InitializeComponent();
            this.Loaded += NotifyWindow_Loaded;
            LoadLicenseInfo();
        }
        private void LoadLicenseInfo() 
        {
            if (Properties.Settings.Default.LicenseInfo != null)
            {
                     // The loop stops at the first empty entry, so nothing after it is shown. Each
                     // entry is split on ':' and only the first two parts are shown, e.g. "A:B:C"
                     // becomes "A   B". An entry with no ':' has one part, and parts[1] then
                     // throws IndexOutOfRangeException.
                     string[] lists = StringUtils.ProcessAndReturnArray(Properties.Settings.Default.LicenseInfo);
                     foreach(var item in lists)
                     {
                         if (item.Length == 0)
                         {
                             break;
                         }
                         string[] parts = item.Split(":", StringSplitOptions.None);
                         LincenseNotifyInfo.Text += parts[0].ToString() + "   " + parts[1].ToString() + "\n";
                     }
            }
        }                
        
        private void NotifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Focusable = false; // 禁止获取输入焦点
            ShowActivated = false; // 禁止激活窗口
            // Runs in Loaded so that Width and Height from the XAML are applied before the corner
            // position is computed.
            Left = SystemParameters.WorkArea.Right - Width;
            Top = SystemParameters.WorkArea.Bottom - Height;
        }
        private void Btn_NeverNotify(object sender, RoutedEventArgs e)
        {
            this.Close();
            Properties.Settings.Default.License_Timestamp = 0;
            Properties.Settings.Default.Save();
        }

        private void Btn_ThreeHoursNotify(object sender,RoutedEventArgs e)
        {
            this.Hide();
            DoSomething();

        }

        /// <summary>
        /// Waits SleepTime minutes: 180, for example, gives 10800 seconds, or three hours. The same
        /// SleepTime is passed to GetFutureTimestamp. As async void, any exception here cannot be
        /// caught by the caller. Settings are saved both before and after the wait, so a restart
        /// during the wait still sees the stored timestamp.
        /// </summary>
        async void DoSomething() 
        {
            int SleepTime = Properties.Settings.Default.License_Notify_Time;
            long Timestamp = StringUtils.GetFutureTimestamp(DateTime.Now, SleepTime);
            Properties.Settings.Default.License_Timestamp = Timestamp;
            Properties.Settings.Default.Save();

            await Task.Delay(TimeSpan.FromSeconds(SleepTime * 60));
            //继续提示即改时间戳为0
            Properties.Settings.Default.License_Timestamp = 0;
            Properties.Settings.Default.Save();
            // Dispatcher.Invoke makes sure Show runs on the UI thread whatever thread the
            // continuation resumes on.
            Application.Current.Dispatcher.Invoke(() => { this.Show(); });
        }
    }
}
