/*
 * Shows and changes the call-recording settings. The folder path is kept in the static
 * RecordFilePath and in saved settings, and the auto-record switch in ekt_decode.record_flag.
 * Window_Loaded copies both into the controls. The browse handler checks and stores a new folder
 * and passes its encoded bytes to the media layer, and the toggle flips the flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PC8824.Utils;
using System.IO.Enumeration;
using System;
using System.Timers;
using PC8824.ViewModel;

namespace PC8824.Views
{
    public partial class RecordSettingControl : UserControl
    {

        public static string RecordFilePath = "";
        public RecordSettingControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Local copy of the flag, synced from ekt_decode.record_flag on load; the toggle flips
        /// this copy and writes it back.
        /// </summary>
        private bool IsAutoRecord = false;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AutoRecord.IsChecked = ekt_decode.record_flag;
            IsAutoRecord = ekt_decode.record_flag;
            AutoRecord.Content = ekt_decode.record_flag ? "ON" : "OFF";
            RecordPathTextBox.Text = RecordFilePath;
        }
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = (string)FindResource("Select_Folder");
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string selectedPath = dialog.SelectedPath;
                var pathBytes = CustomAudioControl.GetDiffAreaCodding(selectedPath);
                // The encoded path must fit in 128 bytes; a longer one is rejected with a toast
                // and nothing is stored.
                if (pathBytes.Length > 128)
                {
                    StringUtils.ToastShow((string)FindResource("String_ToLong"), "Error");
                }
                else
                {
                    RecordPathTextBox.Text = selectedPath;
                    RecordFilePath = selectedPath;
                    Properties.Settings.Default.Record_Path = selectedPath;
                    Properties.Settings.Default.Save();
                    LogUtils.LogInfo("RecordPath：" + selectedPath);
                    // The media layer gets the same encoded bytes that passed the length check.
                    GalbevexMedia.Set_RTP_Record_Path(pathBytes);
                }
            }
        }

        private void btn_AutoRecord(object sender, RoutedEventArgs e)
        {
            IsAutoRecord = !IsAutoRecord;
            ekt_decode.record_flag = IsAutoRecord;
            AutoRecord.Content = IsAutoRecord ? "ON" : "OFF";
            LogUtils.LogInfo("Auto Record:" + (IsAutoRecord ? "Enable" : "Disable"));
        }
        private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // Quotes are stripped from the path and it is wrapped in a single pair, so a folder
            // with spaces reaches explorer as one argument; a null path becomes an empty string.
            System.Diagnostics.Process.Start("explorer.exe", "\"" + (RecordFilePath ?? "").Replace("\"", "") + "\"");
            LogUtils.LogInfo("User Open Record Folder");
        }

    }
}
