/*
 * Lets the user pick custom ring audio files for two channels, ICM and CO, check them with
 * GalbevexMedia.CheckWavFile, save accepted paths to application settings, and preview them.
 * Static fields hold the chosen paths and enable flags, and Window_Loaded copies them back into
 * the text boxes and checkboxes. Before any native call, GetDiffAreaCodding turns a path into
 * null-terminated bytes in an encoding chosen from the system language. PlayMusic keeps one
 * playback state shared by both play buttons and reads each button's label to decide whether to
 * start or stop.
 */
using Microsoft.Win32;
using PC8824.Properties;
using PC8824.Utils;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using static PC8824.Utils.StringUtils;

namespace PC8824.Views
{
    public partial class CustomAudioControl : UserControl
    {
        /// <summary>
        /// Static, so the paths outlive each instance of the control; Window_Loaded shows them
        /// again and the play handlers pass them to PlayMusic.
        /// </summary>
        public static string ICMMusic = "";
        public static string COMusic = "";
        public static bool ICM_Enable_Status = false;
        public static bool CO_Enable_Status = false;
        /// <summary>
        /// Shared by both play buttons: true means a new preview may start. It is set false after a
        /// successful start, and true after a stop or a failed start.
        /// </summary>
        public static bool isPlaying = true;

        public CustomAudioControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control itself.
            DataContext = this;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Audio Files|*.wav;*.mp3",
                Title = (string)FindResource("Select_Ring")
            };

            // The cast lets the switch below tell the two browse buttons apart by their Name.
            var button = sender as Button;
            if (openFileDialog.ShowDialog() == true)
            {
                // 确认是wav或mp3文件
                if (button == null) { return; }
                string MusicPath = openFileDialog.FileName;
                // The extension is compared case-insensitively, so "Ring.MP3" passes as well as
                // "ring.mp3".
                if (Path.GetExtension(MusicPath).Equals(".wav", StringComparison.OrdinalIgnoreCase)
                    || Path.GetExtension(MusicPath).Equals(".mp3", StringComparison.OrdinalIgnoreCase))
                {
                    switch (button.Name)
                    {
                        case "ICM_btn":
                            if (MusicPath != "")
                            {
                                // 获取返回值 & 文件路径编码设置
                                byte[] errMsg = new byte[128];
                                // The path is encoded with its terminating null before the length
                                // check, so the 100-byte limit counts that byte; a 99-character
                                // ASCII path under UTF-8 gives exactly 100 bytes and passes.
                                byte[] pathBytes = GetDiffAreaCodding(MusicPath);
                                if (pathBytes.Length > 100)
                                {
                                    StringUtils.ToastShow((string)FindResource("String_ToLong"), (string)FindResource("Error"));
                                    return;
                                }
                                // The native check writes a null-terminated message into errMsg,
                                // which is 128 bytes. A negative result rejects the file and zero
                                // accepts it; a positive result changes nothing.
                                int lRes = GalbevexMedia.CheckWavFile(pathBytes, errMsg, 128);
                                // Only the bytes before the first zero are decoded, using the
                                // system default code page, for the log line.
                                int nullIndex = Array.IndexOf(errMsg, (byte)0);
                                string errMsgStr = Encoding.Default.GetString(errMsg, 0, nullIndex);
                                if (lRes < 0)
                                {
                                    LogUtils.LogInfo("Return Values is:" + lRes + "  Error Report is" + errMsgStr);
                                    StringUtils.ToastShow((string)FindResource("Music_format_Error"), (string)FindResource("Error"));
                                    // On rejection the static path is set back to what the text
                                    // box still shows, which is the last accepted path.
                                    ICMMusic = ICMTextBox.Text;
                                }
                                else if (lRes == 0)
                                {
                                    LogUtils.LogInfo(MusicPath + " Set successfully!!");
                                    // The enable checkbox is unlocked only once a valid path
                                    // exists, the same rule Window_Loaded applies.
                                    ICM_Selected.IsEnabled = true;
                                    ICMTextBox.Text = MusicPath;
                                    ICMMusic = MusicPath;
                                    // The accepted path is written to settings and saved at once.
                                    Settings.Default.ICM_Change_Music = MusicPath;
                                    Settings.Default.Save();
                                }
                            }
                            break;

                        // Same flow as ICM_btn, but for the CO text box, checkbox and setting.
                        case "CO_btn":
                            if (MusicPath != "")
                            {
                                // 获取返回值 & 文件路径编码设置
                                byte[] errMsg = new byte[128];
                                byte[] pathBytes = GetDiffAreaCodding(MusicPath);
                                if (pathBytes.Length > 100)
                                {
                                    StringUtils.ToastShow((string)FindResource("String_ToLong"), (string)FindResource("Error"));
                                    return;
                                }
                                int lRes = GalbevexMedia.CheckWavFile(pathBytes, errMsg, 128);
                                int nullIndex = Array.IndexOf(errMsg, (byte)0);
                                string errMsgStr = Encoding.Default.GetString(errMsg, 0, nullIndex);
                                if (lRes < 0)
                                {
                                    LogUtils.LogInfo("Return Values is:" + lRes + "  Error Report is" + errMsgStr);
                                    StringUtils.ToastShow((string)FindResource("Music_format_Error"), (string)FindResource("Error"));
                                    COMusic = COTextBox.Text;
                                }
                                else if (lRes == 0)
                                {
                                    LogUtils.LogInfo(MusicPath + " Set successfully!!");
                                    CO_Selected.IsEnabled = true;
                                    COTextBox.Text = MusicPath;
                                    COMusic = MusicPath;
                                    Settings.Default.CO_Change_Music = MusicPath;
                                    Settings.Default.Save();
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Reached only when the chosen file's extension is neither .wav nor .mp3.
                    StringUtils.ToastShow("Invalid file format. Please select a .wav or .mp3 file.");
                }
            }
        }

        /// <summary>
        /// The UI is rebuilt from the static fields, not read from Settings.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 初始化显示UI
            // 播放铃声地址
            ICMTextBox.Text = ICMMusic;
            COTextBox.Text = COMusic;
            ICM_Selected.IsChecked = ICM_Enable_Status;
            CO_Selected.IsChecked = CO_Enable_Status;

            // 音乐路径是否为空
            ICM_Selected.IsEnabled = !string.IsNullOrEmpty(ICMMusic);
            // A checkbox stays disabled while its path is null or empty, so a channel cannot be
            // switched on without a ring file.
            CO_Selected.IsEnabled = !string.IsNullOrEmpty(COMusic);
        }

        private void ICM_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            ICM_Enable_Status = true;
            // The static flag feeds Window_Loaded, and the setting mirrors it.
            Settings.Default.ICMEnableStatus = true;
            LogUtils.LogInfo("ICM Music Enable");
        }

        private void CO_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            CO_Enable_Status = true;
            Settings.Default.COEnableStatus = true;
            LogUtils.LogInfo("CO Music Enable");
        }

        private void ICM_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Mirrors ICM_Checked with false.
            Settings.Default.ICMEnableStatus = false;
            ICM_Enable_Status = false;
            LogUtils.LogInfo("ICM Music Disable");
        }

        private void CO_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            Settings.Default.COEnableStatus = false;
            CO_Enable_Status = false;
            LogUtils.LogInfo("CO Music Disable");
        }

        private void ICM_Play(object sender, RoutedEventArgs e)
        {
            // A preview is played only while the phone is idle; otherwise the click does nothing.
            if (ekt_decode.phone_idle)
            {
                PlayMusic(ICMMusic, ICM_Btn_Play, true);
            }
        }

        private void CO_Play(object sender, RoutedEventArgs e)
        {
            if (ekt_decode.phone_idle)
            {
                PlayMusic(COMusic, CO_Btn_Play, false);
            }
        }

        private void PlayMusic(string MusicPath, Button PlayButton, bool isICM)
        {
            // Playback starts or stops only if nothing is playing or this button shows the stop
            // label. For example, while ICM plays, isPlaying is false and the CO button still
            // reads Play, so CO clicks are ignored.
            if (isPlaying || PlayButton.Content.ToString() == (string)FindResource("Stop_Music"))
            {
                if (MusicPath != null)
                {
                    int lRes;
                    byte[] pathBytes = GetDiffAreaCodding(MusicPath); // 获取返回值 & 文件路径编码设置
                    // The button's current label picks the action: the Play label starts playback,
                    // and any other label stops it.
                    if (PlayButton.Content.ToString() == (string)FindResource("Play_Music"))
                    {
                        // A nonzero return counts as failure: a path error is shown and the state
                        // stays idle.
                        lRes = GalbevexMedia.PlayFileA(pathBytes, MainWindow.receive_interface, 1);
                        LogUtils.LogInfo((isICM ? "ICM" : "CO") + " Music Playing");
                        if (lRes != 0)
                        {
                            StringUtils.ToastShow((string)FindResource("Path_Error"));
                            isPlaying = true;
                        }
                        else
                        {
                            PlayButton.Content = FindResource("Stop_Music");
                            LogUtils.LogInfo((isICM ? "ICM" : "CO") + " Music Stop");
                            isPlaying = false;
                        }
                    }
                    else
                    {
                        // The stop call takes no path or channel, so it ends whatever preview is
                        // playing.
                        GalbevexMedia.StopPlayFileA();
                        PlayButton.Content = FindResource("Play_Music");
                        isPlaying = true;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the encoding from the system language: GB2312 for zh-CN, Big5 for zh-TW, and UTF-8
        /// otherwise. It appends a null so native code can find the end; "C:\a.wav" under UTF-8
        /// gives 8 bytes plus one zero, 9 in all.
        /// </summary>
        public static byte[] GetDiffAreaCodding(string MusicPath)
        {
            string LanguageLoaded = StringUtils.GetCurrentSystemLanguage();
            if (LanguageLoaded == "zh-CN")
            {
                // 中文编码
                Encoding gb2312 = Encoding.GetEncoding("GB2312");
                return gb2312.GetBytes(MusicPath + '\0');
            }
            else if (LanguageLoaded == "zh-TW")
            {
                // 台湾繁体编码 "big5" --> 兼容 "950"
                Encoding big5 = Encoding.GetEncoding("big5");
                return big5.GetBytes(MusicPath + '\0');
            }
            else
            {
                // 其他编码
                return Encoding.UTF8.GetBytes(MusicPath + '\0');
            }
        }
    }
}
