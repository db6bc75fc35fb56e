/*
 * Lets the user choose which MAC address is sent. Auto mode uses up to the first five distinct
 * entries of Constants.AuthMacAddress, and manual mode uses one entry picked from all distinct
 * entries. The static isMacAuto flag and the saved settings carry the choice between instances.
 * The constructor reads the mode, Window_Loaded restores and checks the saved manual address and
 * sets the radio buttons, and Save writes both back and updates the main window's address text.
 */
using System.Windows;
using System.Windows.Controls;
using PC8824.Utils;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Linq;
using PC8824.ViewModel;
using GalaSoft.MvvmLight;
using Microsoft.Win32;

namespace PC8824.Views
{
    public partial class MacSettingControl : UserControl
    {
        /// <summary>
        /// Bound through DataContext = this; holds at most five distinct addresses, in the order of
        /// Constants.AuthMacAddress.
        /// </summary>
        public List<string> AutoModeMacMacList { get; set; }
        public List<string> ManualModeMacMacList { get; set; }
        /// <summary>
        /// Manual-mode address; it starts empty and is set by the combo box selection or restored
        /// from settings.
        /// </summary>
        public string SelectedMacAdd = "";
        public MacSettingControl()
        {
            InitializeComponent();

            isMacAuto = Properties.Settings.Default.IsMacAuto;

            // Distinct drops repeated addresses, so each one appears only once in the combo box.
            ManualModeMacMacList = Constants.AuthMacAddress.Distinct().ToList();
            ManualModeMacInfo.SelectedIndex = ManualModeMacMacList.IndexOf(SelectedMacAdd);

            AutoModeMacMacList = Constants.AuthMacAddress.
                                          Distinct().
                                          Take(5).
                                          ToList();
            // Binding the control to itself lets the XAML read the two list properties; this is
            // set after both lists are filled.
            this.DataContext = this;

            AutoModeMacInfo.SelectedIndex = 0;
            ManualModeMacInfo.SelectedIndex = 0;
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ManualModeMacInfo.SelectedItem != null)
            {
                SelectedMacAdd = ManualModeMacInfo.SelectedItem.ToString();
                // Picking an address also switches the radio buttons to manual mode.
                ManualModeCheck.IsChecked = true;
            }
        }

        /// <summary>
        /// Static, so the mode outlives this control and is shared by every instance; the
        /// constructor reloads it from settings.
        /// </summary>
        public static bool isMacAuto = true;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Properties.Settings.Default.ComboBoxSelectedItem))
            {
                SelectedMacAdd = Properties.Settings.Default.ComboBoxSelectedItem;
                ManualModeMacInfo.SelectedItem = SelectedMacAdd;
                var index = ManualModeMacMacList.IndexOf(SelectedMacAdd);
                // A saved address that is no longer in the list falls back to the first entry, and
                // that fallback is saved and shown at once so the settings and the main window
                // agree.
                if (index == -1)
                {
                    SelectedMacAdd = ManualModeMacMacList[0];
                    MainWindow.window.Mac_Content.Text = SelectedMacAdd;//修改前页面值
                    Properties.Settings.Default.ComboBoxSelectedItem = SelectedMacAdd;
                    Properties.Settings.Default.Save();
                }
            }

            // The radio buttons are set after the address restore above, so they reflect the
            // stored mode.
            ManualModeCheck.IsChecked = !isMacAuto;
            AutoModeCheck.IsChecked = isMacAuto;

        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            switch (radioButton.Name)
            {
                case "AutoModeCheck":
                    AutoModeCheck.IsChecked = true;
                    break;
                case "ManualModeCheck":
                    ManualModeCheck.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// In manual mode the chosen address and the mode are saved to settings; in auto mode
        /// the mode alone.
        /// </summary>
        private void Save(object sender, RoutedEventArgs e)
        {
            if (ManualModeCheck.IsChecked.Value)
            {
                Properties.Settings.Default.IsMacAuto = false;
                isMacAuto = false;
                MainWindow.window.Mac_Content.Text = SelectedMacAdd;//修改前页面值
                LogUtils.LogInfo("User Mac save ManualMode");
                Properties.Settings.Default.ComboBoxSelectedItem = SelectedMacAdd;
                Properties.Settings.Default.Save();
            }
            else
            {
                Properties.Settings.Default.IsMacAuto = true;
                isMacAuto = true;
                // Only the first auto address is shown, with dashes turned into colons; for
                // example, 00-1A-2B-3C-4D-5E becomes 00:1A:2B:3C:4D:5E.
                MainWindow.window.Mac_Content.Text = AutoModeMacMacList.First().Replace("-", ":");//修改前页面值
                LogUtils.LogInfo("User Mac save MacAuto");
                Properties.Settings.Default.Save();
            }

            // Builds a log line; in auto mode each listed address gets its own line, and in manual
            // mode only the chosen one is added.
            string value = "你选择送出的mac地址为:\n";
            string mode;
            if (isMacAuto)
            {
                mode = (string)FindResource("AutoMode");
                foreach (string item in AutoModeMacMacList)
                {
                    value += item + "\n";
                }
            }
            else
            {
                mode = (string)FindResource("ManualMode");
                value += SelectedMacAdd;
            }
            LogUtils.LogInfo("Mode" + mode + "Mac:" + value);
        }


    }
}
