/*
 * Shows and stores advanced settings. On load it reads the auto-start registry entry and saved
 * settings into the controls. Changing the notify-time selection turns the chosen index into a
 * time value and saves both. The reset button calls the app-data reset and then logs the click.
 */
using PC8824.Properties;
using PC8824.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;

namespace PC8824.Views.Page
{
    /// <summary>
    /// AdvancedSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class AdvancedSettingControl : System.Windows.Controls.UserControl
    {
        public AdvancedSettingControl()
        {
            InitializeComponent();
        }

        private void LoadAutoStartupSetting()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", false);
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string shortcutPath = System.IO.Path.Combine(desktopPath, "PC-8824.lnk");
            // Auto-start counts as on only when the Run value exactly equals the desktop shortcut
            // path, so a missing value or any other path leaves the box unchecked.
            bool isAutoStarupEnabled = (string)key.GetValue("PC-8824") == shortcutPath;
            Power_Boot.IsChecked = isAutoStarupEnabled;
            key.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadAutoStartupSetting();
            KeyboardEvent.IsChecked = Settings.Default.Keyboard_Events;
            System_Log_Notify_Time.SelectedIndex = Settings.Default.License_Select_Index;
        }

        private void SystemLogNotifyTime(object sender, SelectionChangedEventArgs e)
        {
            int selectIndex = System_Log_Notify_Time.SelectedIndex;
            // Index 0 to 3 maps to 30, 120, 360 (6 * 60) or 1440 (24 * 60). Any other index
            // throws, including -1 when nothing is selected.
            int selectResult = 30;
            switch (selectIndex)
            {
                case 0:
                    selectResult = 30;
                    break;
                case 1:
                    selectResult = 120;
                    break;
                case 2:
                    selectResult = 6 * 60;
                    break;
                case 3:
                    selectResult = 24 * 60;
                    break;
                default:
                    throw new NotImplementedException();
            }
            LogUtils.Log("Setting License Time:" + selectResult.ToString());
            // The index is saved next to the time value so that loading can restore the same
            // selection.
            Settings.Default.License_Notify_Time = selectResult;
            Settings.Default.License_Select_Index = selectIndex;
            Settings.Default.Save();
        }

        private void Btn_FactoryDataReset(object sender, RoutedEventArgs e)
        {
            // The reset runs before the log line, so the click is logged only after the reset call
            // returns.
            FileOperatorUtils.Restart_App_Data();
            LogUtils.LogInfo("User Click Factory_Data_Reset Button!");
        }
    }
}
