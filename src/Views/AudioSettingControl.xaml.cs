/*
 * Lets the user pick devices for ringtone, call playback and call recording, keeps each choice in
 * static fields and persisted settings, and maps it to a device index on MainWindow.
 * UpdateDeviceListAsync enumerates active endpoints, publishes them as the static source lists and
 * combo box sources, and falls back to the first entry when a previous choice has gone.
 * Window_Loaded binds the same lists and restores saved choices, skipping any list that is still
 * null. ComboBox_SelectionChanged, shared by all three boxes, turns each selection into a
 * MainWindow index and saves it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using NAudio.CoreAudioApi;
using PC8824.Utils;
using PC8824.Views;
using System.Windows.Controls;

namespace PC8824.Views
{
    /// <summary>
    /// AudioSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class AudioSettingControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These start as empty strings, not null, so the null checks in UpdateDeviceListAsync pass
        /// and an empty choice counts as missing unless the new list holds an empty entry.
        /// </summary>
        public static string SelectedRingtone = "";
        public static string SelectedCallPlay = "";
        public static string SelectedCallRecord = "";

        // 定义集合作为 ComboBox 的数据绑定源
        public static List<string> RingtoneSources { get; set; }
        /// <summary>
        /// UpdateDeviceListAsync sets RingtoneSources and CallPlaySources to the same list
        /// instance, so a change to one shows in the other.
        /// </summary>
        public static List<string> CallPlaySources { get; set; }
        public static List<string> CallRecordSources { get; set; }

        /// <summary>
        /// InputDevice is filled from Render endpoints and feeds the ringtone and call-play boxes;
        /// OutputDevice is filled from Capture endpoints and feeds the record box.
        /// </summary>
        private List<string> InputDevice = new List<string>();
        private List<string> OutputDevice = new List<string>();

        public AudioSettingControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // One handler serves all three boxes and dispatches on the control's Name; a box whose
            // name matches no case label is ignored.
            ComboBox comboBox = (ComboBox)sender;
            string selectedValue = (string)comboBox.SelectedValue;

            switch (comboBox.Name)
            {
                case "RingtoneComboBox":
                    SelectedRingtone = selectedValue;
                    LogUtils.LogInfo("铃声广播媒体：" + selectedValue);

                    if (RingtoneSources != null)
                    {
                        // IndexOf gives the position in the current list, or -1 if the value is
                        // absent, and that number passes through getCurrentIndex and GetIndexTable
                        // to produce the index stored on MainWindow.
                        int index = StringMatchUtils.getCurrentIndex(RingtoneSources.IndexOf(SelectedRingtone));
                        MainWindow.ring_interface = StringMatchUtils.GetIndexTable(index);
                    }

                    // Settings are saved only when something is selected, and only after the
                    // MainWindow index above is set, so the saved RingIndex matches the new
                    // selection.
                    if (RingtoneComboBox.SelectedItem != null)
                    {
                        Properties.Settings.Default.SelectedRingtone = RingtoneComboBox.SelectedItem.ToString();
                        Properties.Settings.Default.RingIndex = MainWindow.ring_interface;
                        Properties.Settings.Default.Save();
                    }
                    break;

                case "CallPlayComboBox":
                    SelectedCallPlay = selectedValue;
                    LogUtils.LogInfo("通话播放媒体：" + selectedValue);

                    if (CallPlaySources != null)
                    {
                        int index = StringMatchUtils.getCurrentIndex(CallPlaySources.IndexOf(SelectedCallPlay));
                        MainWindow.receive_interface = StringMatchUtils.GetIndexTable(index);
                    }

                    if (CallPlayComboBox.SelectedItem != null)
                    {
                        Properties.Settings.Default.SelectedCallPlay = CallPlayComboBox.SelectedItem.ToString();
                        Properties.Settings.Default.ReceiveIndex = MainWindow.receive_interface;
                        Properties.Settings.Default.Save();
                    }
                    break;

                case "CallRecordComboBox":
                    SelectedCallRecord = selectedValue;
                    LogUtils.LogInfo("通话收音媒体：" + selectedValue);
                    if (CallRecordSources != null)
                    {
                        // The record box uses the Out variants of the mapping, unlike the two
                        // playback boxes.
                        int index = StringMatchUtils.getCurrentIndexOut(CallRecordSources.IndexOf(SelectedCallRecord));
                        MainWindow.mic_interface = StringMatchUtils.GetIndexTableOut(index);
                    }

                    if (CallRecordComboBox.SelectedItem != null)
                    {
                        Properties.Settings.Default.SelectedCallRecord = CallRecordComboBox.SelectedItem.ToString();
                        Properties.Settings.Default.MicIndex = MainWindow.mic_interface;
                        Properties.Settings.Default.Save();
                    }
                    break;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RingtoneComboBox.ItemsSource = RingtoneSources;
            CallPlayComboBox.ItemsSource = CallPlaySources;
            CallRecordComboBox.ItemsSource = CallRecordSources;
            if (RingtoneSources != null)
            {
                // Setting SelectedItem raises SelectionChanged when the item changes, so restoring
                // a saved choice also recomputes its MainWindow index and saves the settings
                // again.
                SetComboBoxSelection(RingtoneComboBox, Properties.Settings.Default.SelectedRingtone, RingtoneSources);
            }
            if (CallPlaySources != null)
            {
                SetComboBoxSelection(CallPlayComboBox, Properties.Settings.Default.SelectedCallPlay, CallPlaySources);
            }
            if (CallRecordSources != null)
            {
                SetComboBoxSelection(CallRecordComboBox, Properties.Settings.Default.SelectedCallRecord, CallRecordSources);
            }
        }

        /// <summary>
        /// 设置ComboBox的选择项，如果保存的值不存在则选择第一个项
        /// </summary>
        /// <param name="comboBox">要设置的ComboBox</param>
        /// <param name="savedValue">保存的值</param>
        /// <param name="sourceList">数据源列表</param>
        private void SetComboBoxSelection(ComboBox comboBox, string savedValue, List<string> sourceList)
        {
            // 检查保存的值是否存在于数据源中
            if (!string.IsNullOrEmpty(savedValue) && sourceList.Contains(savedValue))
            {
                comboBox.SelectedItem = savedValue;
            }
            else
            {
                // FirstOrDefault returns null for an empty list, which clears the selection.
                comboBox.SelectedItem = sourceList.FirstOrDefault();
            }
        }

        public async Task UpdateDeviceListAsync()
        {
            // The work is queued to the thread pool but marshalled straight back with
            // Dispatcher.Invoke, so the body runs on the UI thread while the pool thread waits for
            // it.
            await Task.Run(() =>
            {
                // Ensure UI-related updates happen on the UI thread
                App.audioSettingControl.Dispatcher.Invoke(() =>
                {
                    // If App.enumerator is null, both lists keep their contents from the previous
                    // call, which are empty on the first call.
                    if (App.enumerator != null)
                    {
                        var InputDevices = App.enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                        InputDevice = new List<string>(InputDevices.Select(device => device.FriendlyName));

                        var OutputDevices = App.enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                        OutputDevice = new List<string>(OutputDevices.Select(device => device.FriendlyName));
                    }

                    // Add "System Default" option to both lists
                    StringUtils.AddSystemDefault(ref InputDevice, ref OutputDevice);

                    // Update the UI and the lists that Window_Loaded and SelectionChanged read
                    RingtoneComboBox.ItemsSource = RingtoneSources = InputDevice;
                    // The chained assignment makes each box display the very list object stored in
                    // the static property.
                    CallPlayComboBox.ItemsSource = CallPlaySources = InputDevice;
                    CallRecordComboBox.ItemsSource = CallRecordSources = OutputDevice;

                    // Update the DLL devices list
                    SettingWindow.UpdateDllDevicesList();

                    // Check if the selected device is still available
                    if (SelectedRingtone != null && !InputDevice.Contains(SelectedRingtone))
                    {
                        // Indexing [0] needs at least one entry. If this assignment changes the
                        // selection, it raises SelectionChanged, which sets ring_interface and
                        // saves settings; the -1 written next then replaces only the in-memory
                        // ring_interface.
                        RingtoneComboBox.SelectedItem = InputDevice[0];
                        MainWindow.ring_interface = -1;
                    }
                    if (SelectedCallPlay != null && !InputDevice.Contains(SelectedCallPlay))
                    {
                        CallPlayComboBox.SelectedItem = InputDevice[0];
                        MainWindow.receive_interface = -1;
                    }
                    if (SelectedCallRecord != null && !OutputDevice.Contains(SelectedCallRecord))
                    {
                        CallRecordComboBox.SelectedItem = OutputDevice[0];
                        MainWindow.mic_interface = -1;
                    }
                    // These run last, after the boxes and MainWindow indexes are updated, and
                    // receive the same list instances that serve as ItemsSource.
                    StringMatchUtils.getCallPlayMedia(InputDevice);
                    StringMatchUtils.getRecordMedia(OutputDevice);
                });
            });
        }
    }
}
