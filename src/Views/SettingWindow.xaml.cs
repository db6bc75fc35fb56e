/*
 * Hosts the settings window: choosing an item in the list box places the matching settings page in
 * the content area, and closing only hides the window. Two static methods read device names from
 * GalbevexMedia into byte buffers, decode them with the shared static encoding, and store them in
 * StringMatchUtils. UpdateDevicesList also lists active Windows playback and capture endpoints
 * through NAudio and publishes them to AudioSettingControl. Because the encoding is static,
 * whatever the last constructor chose is what both static methods use.
 */
using NAudio.CoreAudioApi;
using PC8824.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace PC8824.Views
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {

        /// <summary>
        /// Shared by the static device methods; it stays Big5 until a SettingWindow constructor
        /// replaces it.
        /// </summary>
        public static Encoding encoding = Encoding.GetEncoding("Big5");

        private string CountryCode = StringUtils.GetCurrentSystemLanguage();

        public SettingWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            itemsListBox.SelectionChanged += OnListBoxSelectionChanged;
            // The handler is attached first so that setting the index fires it and shows the first
            // page when the window opens.
            itemsListBox.SelectedIndex = 0;


            // Picks the code page from the system language: zh-CN uses GB2312, zh-TW uses Big5,
            // and any other language uses Encoding.Default.
            switch (CountryCode)
            {
                case "zh-CN":
                    encoding = Encoding.GetEncoding("GB2312");
                    break;
                case "zh-TW":
                    encoding = Encoding.GetEncoding("Big5");
                    break;
                default:
                    encoding = Encoding.Default;
                    break;
            }
        }
        /// <summary>
        /// 切换ListBoxItem时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            //停止波形声音
            var selectedItem = (ListBoxItem)itemsListBox.SelectedItem;
            // Pages are chosen by the x:Name of the selected ListBoxItem, compared with nameof of
            // the matching element.
            var itemName = selectedItem.Name;
            if (itemName != nameof(CustomAudioSetting))
            {
                // When leaving any page other than the custom audio page, StopPlayFileA runs only
                // while isPlaying is false, and the flag is then set to true.
                if (!CustomAudioControl.isPlaying)
                {
                    GalbevexMedia.StopPlayFileA();
                    CustomAudioControl.isPlaying = true;
                }

            }

            //展示对应的设置界面
            contentControl.Content = itemName switch
            {
                nameof(MacSetting) => new MacSettingControl(),
                nameof(LineTokenSetting) => new LineTokenControl(),
                nameof(AudioSetting) => App.audioSettingControl,
                nameof(RingSetting) => new RingSettingControl(),
                nameof(LogUpdateSetting) => new Views.Page.LogUptateControl(),
                nameof(AdvancedSetting) => new Page.AdvancedSettingControl(),
                nameof(RecordSetting) => new RecordSettingControl(),
                nameof(CustomAudioSetting) => new CustomAudioControl(),
                nameof(VersionSetting) => new VersionInfoControl(),
                nameof(HelpSetting) => new HelpSetttingControl(),
                _ => App.audioSettingControl,
            };
        }



        /// <summary>
        /// Cancelling the close and hiding keeps this instance alive so it can be shown again.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        public static void UpdateDllDevicesList()
        {
            Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            byte[] inbuffer = new byte[1000];
            byte[] outbuffer = new byte[1000];

            GalbevexMedia.Get_waveInDev(inbuffer);
            // The native call fills a zero-terminated string, so the index of the first zero byte
            // is its length; for bytes 'M','i','c',0 this gives 3 and only bytes 0 to 2 are
            // decoded.
            int length1 = Array.IndexOf(inbuffer, (byte)0);

            GalbevexMedia.Get_waveOutDev(outbuffer);
            int length2 = Array.IndexOf(outbuffer, (byte)0);

            // Decoded with the shared encoding.
            string record_volme = encoding.GetString(inbuffer, 0, length1);
            string call_play_volume = encoding.GetString(outbuffer, 0, length2);



            //媒体
            StringMatchUtils.CallPlay_Volume = call_play_volume;
            StringMatchUtils.Record_Volume = record_volme;
        }
        public static void UpdateDevicesList()
        {
            //系统音频
            Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            byte[] inbuffer = new byte[1000];
            byte[] outbuffer = new byte[1000];

            GalbevexMedia.Get_waveInDev(inbuffer);
            int length1 = Array.IndexOf(inbuffer, (byte)0);

            GalbevexMedia.Get_waveOutDev(outbuffer);
            int length2 = Array.IndexOf(outbuffer, (byte)0);

            List<string> callPlayList = new List<string>();
            List<string> callRecordList = new List<string>();

            //打电话的时候输出设备。（电脑播放声音）
            var defaultFindResource = (string)Application.Current.FindResource("System_Default");
            // Both lists begin with the localized System_Default entry, so with two speakers the
            // playback list is [default, speaker1, speaker2].
            callPlayList.Insert(0, defaultFindResource);
            callRecordList.Insert(0, defaultFindResource);



            string record_volme = encoding.GetString(inbuffer, 0, length1);
            string call_play_volume = encoding.GetString(outbuffer, 0, length2);

            StringMatchUtils.CallPlay_Volume = call_play_volume;
            StringMatchUtils.Record_Volume = record_volme;
            //遍历Windows 的媒体输出设备 (扬声器、耳机等)
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // The using declaration disposes the enumerator when the method returns; each endpoint
            // is disposed right after its name is read.
            using var renderEnumerator = new MMDeviceEnumerator();
            foreach (var endpoint in renderEnumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                callPlayList.Add(endpoint.FriendlyName);
                endpoint.Dispose();
            }
            AudioSettingControl.RingtoneSources = callPlayList;
            // Ringtone and call playback sources get the same list object.
            AudioSettingControl.CallPlaySources = callPlayList;


            //遍历Windows 的媒体输入设备 (麦克风等)
            //调用电话时，录音音频。（电脑接收声音）
            using var captureEnumerator = new MMDeviceEnumerator();
            foreach (var endpoint in captureEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
            {
                callRecordList.Add(endpoint.FriendlyName);
                endpoint.Dispose();
            }
            AudioSettingControl.CallRecordSources = callRecordList;
            stopwatch.Stop();
            LogUtils.LogInfo("加载本地音频输入输出接口Time Spent:" + stopwatch.Elapsed.ToString());
            // Errors here are only logged, so the source lists assigned above stay in place.
            try
            {
                StringMatchUtils.getCallPlayMedia(ekt_decode.GetMediaOutDev());
                StringMatchUtils.getRecordMedia(ekt_decode.GetMediaInDev());

            }
            catch (Exception e)
            {
                LogUtils.LogInfo("Error" + e.Message);

            }
        }
    }
}
