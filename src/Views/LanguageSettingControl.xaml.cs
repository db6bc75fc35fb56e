/*
 * Each language handler passes a language name to ChangeInfo.Service.ChangeLanguagePublish, then
 * stores the same name in the user settings and saves it so the choice persists.
 * RestartApplication asks for confirmation, shuts the application down and starts the executable
 * at the resource assembly's location.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using PC8824.Utils;
namespace PC8824.Views
{
    /// <summary>
    /// LanguageSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class LanguageSettingControl : UserControl
    {
        public LanguageSettingControl()
        {
            InitializeComponent();
        }

        private void Switch_Chinese_cn(object sender, RoutedEventArgs e)
        {
            // The name published here and the name saved below must be the same string, so the
            // live switch and the persisted setting agree.
            ChangeInfo.Service.ChangeLanguagePublish("Chinese-cn");
            Properties.Settings.Default.Language = "Chinese-cn";
            Properties.Settings.Default.Save();
        }

        private void Switch_Chinese_tw(object sender, RoutedEventArgs e)
        {
            ChangeInfo.Service.ChangeLanguagePublish("Chinese-tw");
            Properties.Settings.Default.Language = "Chinese-tw";
            Properties.Settings.Default.Save();
        }

        private void Switch_English(object sender, RoutedEventArgs e)
        {

            ChangeInfo.Service.ChangeLanguagePublish("English");
            Properties.Settings.Default.Language = "English";
            Properties.Settings.Default.Save();
        }
        private void RestartApplication()
        {
            MessageBoxResult result = MessageBox.Show("确定要重启应用吗？", "确认重启", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Shutdown only requests the exit, so the method carries on and still reaches the
                // Process.Start call below.
                System.Windows.Application.Current.Shutdown();
                Process.Start(Application.ResourceAssembly.Location);
            }
        }

    }
}
