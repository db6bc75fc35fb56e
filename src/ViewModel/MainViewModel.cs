/*
 * Handles the main window's command, button and keyboard input. Each dial-pad, feature or Dss
 * press becomes an integer key code passed to ekt_decode.put_key_data. When that call returns
 * true, a click plays through PreAudioUtils, and digit keys also go out as RFC 2833 events when
 * ekt_decode.RFC2833 is 1. Dial-pad, function and navigation keys act at once, while the rest
 * share one 1.2 second gate: an isExecuting flag that a press closes and the timer's Elapsed
 * handler reopens. Menu commands open the contacts, shortcut and feature-key windows, and the
 * address book is loaded before the contacts window is shown.
 */
using System.Media;
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using PC8824.Model;
using PC8824.Views.Page;
using System.Windows;
using System;
using System.Windows.Media.Animation;
using System.Timers;
using PC8824.Utils;
using PC8824.Themes;
using System.Windows.Media;
using NAudio.CoreAudioApi;
namespace PC8824.ViewModel
{
    public  class MainViewModel: ViewModelBase
    {
        /// <summary>
        /// Static, so every MainViewModel shares one value; SwitchMircoStatus sets it from
        /// ekt_decode.green_handset.
        /// </summary>
        public static bool MircoStatus = false;
        /// <summary>
        /// Pack URI prefix for the application's resources; image paths such as BackGround/bg.png
        /// are appended to it.
        /// </summary>
        public static string backPath = "pack://application:,,,/Resources/DefaultUI/";
        private RelayCommand<string> muteButtonPressCommand;
        /// <summary>
        /// Holds the contacts window this view model opened last, so the next Contacts command can
        /// close it before opening another.
        /// </summary>
        private AddressBookWindow addressBookWindow = null;
        private RelayCommand<DigitButton> digitButtonPressCommand;
        /// <summary>
        /// Created on first read and reused afterwards; the setter lets a caller replace the
        /// command.
        /// </summary>
        public RelayCommand<string> MuteButtonPressCommand
        {
            get
            {
                if (muteButtonPressCommand == null)
                {
                    muteButtonPressCommand = new RelayCommand<string>(MuteButtonPressDeal);
                }
                return muteButtonPressCommand;
            }

            set { muteButtonPressCommand = value; }
        }

        public  bool IsMenuItemEnabled { get; set; } = true;
        private int clickCount = 0;
        /// <summary>
        /// Gate for the keys handled by the second block of DigitButtonPressDeal. It is true from a
        /// gated press until the timer elapses, and while it is true those presses are dropped.
        /// </summary>
        private bool isExecuting = false;
        private System.Timers.Timer timer;

        /// <summary>
        /// The timer is only configured here and is not started; DigitButtonPressDeal starts it
        /// after each gated press. AutoReset would make it fire every 1.2 s, but OnTimerElapsed
        /// stops it on the first tick, so each start reopens the gate exactly once.
        /// </summary>
        public MainViewModel()
        {
            timer = new System.Timers.Timer(1200); // 设置计时器的间隔时间为1.2秒
            timer.AutoReset = true;
            timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Dispatches on the command parameter string; an unrecognised string does nothing.
        /// </summary>
        public  void MuteButtonPressDeal(string parameter)
        {
            switch (parameter)
            {
                case "Contacts":
                    // Reading Instance creates the shared collection and the file on first use.
                    // The load then refills that collection before the window is built, so the
                    // window opens on the saved contacts.
                    AddressBookUtils _addressBookUtils = AddressBookUtils.Instance;
                    _addressBookUtils.LoadDataFromJson();
                    // Closing the earlier window first keeps at most one contacts window opened
                    // through this view model.
                    if (addressBookWindow != null)
                    {
                        addressBookWindow.Close();
                    }
                    addressBookWindow = new AddressBookWindow();
                    addressBookWindow.Show();
                    break;
                case "FunctioShortcutKey":
                    // No reference is kept to these windows, so each command opens another
                    // instance beside any that are already open.
                    FunctioShortcutKeyWindow _Functio = new FunctioShortcutKeyWindow();
                    _Functio.Show();
                    break;
                case "FeatureKetCommand":
                    FeatureKeyWindow _FeatureKeysWindow = new FeatureKeyWindow();
                    _FeatureKeysWindow.Show();
                    break;
                default:
                    break;
            }

        }
        public RelayCommand<DigitButton> DigitButtonPressCommand
        {
            get
            {
                if (digitButtonPressCommand == null)
                {
                    digitButtonPressCommand = new RelayCommand<DigitButton>(DigitButtonPressDeal);
                }
                return digitButtonPressCommand;
            }
            set { digitButtonPressCommand = value; }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread. This
        /// stops the timer, then reopens the gate, so a press that closes the gate meanwhile
        /// restarts the timer and is never left without one.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            clickCount = 0;
            isExecuting = false;
        }
        /// <summary>
        /// Shared path for digits one to nine. The key code is 16 plus the digit, so five queues
        /// 21. demo_type_sel runs whether or not the key was queued, while the click and the RFC
        /// 2833 event follow only a true result.
        /// </summary>
        private void DigitButtonFunction(int dight)
        {
            bool result = ekt_decode.put_key_data(16 +  dight);
            //判断是否成功加入按键队列
            ekt_decode.demo_type_sel(dight);
            if (result == true)
            {
                PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                SendRFC2833(dight);
            }
        }
        /// <summary>
        /// The first switch handles dial pad, f1 to f3, microphone and navigation keys with no
        /// throttling. The second block handles the remaining keys behind the 1.2 s gate; only
        /// those keys take the gate.
        /// </summary>
        public  void DigitButtonPressDeal(DigitButton button)
        {
            //预先播放声音  表现为优先响应操作
            bool gated = false;
            switch (button)
            {
                case DigitButton.one:
                    DigitButtonFunction(1);
                    break;
                case DigitButton.two:
                    DigitButtonFunction(2);
                    break;
                case DigitButton.three:
                    DigitButtonFunction(3);
                    break;
                case DigitButton.four:
                    DigitButtonFunction(4);
                    break;
                case DigitButton.five:
                    DigitButtonFunction(5);
                    break;
                case DigitButton.six:
                    DigitButtonFunction(6);
                    break;
                case DigitButton.seven:
                    DigitButtonFunction(7);
                    break;
                case DigitButton.eight:
                    DigitButtonFunction(8);
                    break;
                case DigitButton.nine:
                    DigitButtonFunction(9);
                    break;
                // Zero is queued as 16 + 10 = 26 and selected as 10, but sent as RFC 2833 event 0.
                // DigitButtonFunction uses one value for all three, so zero cannot go through it.
                case DigitButton.zero:
                    bool zeroQueued = ekt_decode.put_key_data(16 + 10);
                    ekt_decode.demo_type_sel(10);
                    if (zeroQueued)
                    {
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                        SendRFC2833(0);
                    }
                    break;
                // Star and jing follow the same pattern with their own numbers: star is queued as
                // 27 and sent as event 10, and jing is queued as 28 and sent as event 11.
                case DigitButton.star:
                    bool starQueued = ekt_decode.put_key_data(16 + 11);
                    ekt_decode.demo_type_sel(11);
                    if (starQueued)
                    {
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                        SendRFC2833(10);
                    }
                    break;
                case DigitButton.jing:
                    bool jingQueued = ekt_decode.put_key_data(16 + 12);
                    ekt_decode.demo_type_sel(12);
                    if (jingQueued)
                    {
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                        SendRFC2833(11);
                    }
                    break;
                // Function, microphone and navigation keys queue a code and play the click, but
                // they send no RFC 2833 event and skip demo_type_sel. f1 to f3 queue 82 to 84,
                // microphone queues 71, and the four arrows queue 96 to 99.
                case DigitButton.f1:
                    if (ekt_decode.put_key_data(32 + 50))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.f2:
                    if (ekt_decode.put_key_data(32 + 51))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.f3:
                    if (ekt_decode.put_key_data(32 + 52))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.microphone:
                    if (ekt_decode.put_key_data(32 + 39))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.top:
                    if (ekt_decode.put_key_data(80 + 16))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.below:
                    if (ekt_decode.put_key_data(80 + 17))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.left:
                    if (ekt_decode.put_key_data(80 + 18))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                case DigitButton.right:
                    if (ekt_decode.put_key_data(80 + 19))
                        PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                    break;
                // Every button not matched above falls through to here and is handled as a gated
                // key.
                default:
                    gated = true;
                    break;
            }
            // A gated press while the gate is closed is dropped with no sound and no key code. For
            // example, ring at 0 s queues 101 and starts the timer, and page at 0.5 s is ignored.
            // After Elapsed at 1.2 s, the next gated press is handled.
            if (gated && isExecuting == false)
            {
                clickCount++;
                // The gate closes before any key is queued, so a button that matches no case below
                // still holds the gate for 1.2 s.
                isExecuting = true;
                bool queued = false;
                switch (button)
                {
                    // Dss_1 to Dss_15 queue 33 to 47, and Dss_16 to Dss_24 queue 49 to 57, so no
                    // Dss key here queues 48.
                    case DigitButton.Dss_1:
                        queued = ekt_decode.put_key_data(33);
                        break;
                    case DigitButton.Dss_2:
                        queued = ekt_decode.put_key_data(34);
                        break;
                    case DigitButton.Dss_3:
                        queued = ekt_decode.put_key_data(35);
                        break;
                    case DigitButton.Dss_4:
                        queued = ekt_decode.put_key_data(36);
                        break;
                    case DigitButton.Dss_5:
                        queued = ekt_decode.put_key_data(37);
                        break;
                    case DigitButton.Dss_6:
                        queued = ekt_decode.put_key_data(38);
                        break;
                    case DigitButton.Dss_7:
                        queued = ekt_decode.put_key_data(39);
                        break;
                    case DigitButton.Dss_8:
                        queued = ekt_decode.put_key_data(40);
                        break;
                    case DigitButton.Dss_9:
                        queued = ekt_decode.put_key_data(41);
                        break;
                    case DigitButton.Dss_10:
                        queued = ekt_decode.put_key_data(42);
                        break;
                    case DigitButton.Dss_11:
                        queued = ekt_decode.put_key_data(43);
                        break;
                    case DigitButton.Dss_12:
                        queued = ekt_decode.put_key_data(44);
                        break;
                    case DigitButton.Dss_13:
                        queued = ekt_decode.put_key_data(45);
                        break;
                    case DigitButton.Dss_14:
                        queued = ekt_decode.put_key_data(46);
                        break;
                    case DigitButton.Dss_15:
                        queued = ekt_decode.put_key_data(47);
                        break;
                    case DigitButton.Dss_16:
                        queued = ekt_decode.put_key_data(49);
                        break;
                    case DigitButton.Dss_17:
                        queued = ekt_decode.put_key_data(50);
                        break;
                    case DigitButton.Dss_18:
                        queued = ekt_decode.put_key_data(51);
                        break;
                    case DigitButton.Dss_19:
                        queued = ekt_decode.put_key_data(52);
                        break;
                    case DigitButton.Dss_20:
                        queued = ekt_decode.put_key_data(53);
                        break;
                    case DigitButton.Dss_21:
                        queued = ekt_decode.put_key_data(54);
                        break;
                    case DigitButton.Dss_22:
                        queued = ekt_decode.put_key_data(55);
                        break;
                    case DigitButton.Dss_23:
                        queued = ekt_decode.put_key_data(56);
                        break;
                    case DigitButton.Dss_24:
                        queued = ekt_decode.put_key_data(57);
                        break;
                    // Ring and retain are the only gated keys that also call demo_type_sel, with
                    // 13 and 255 respectively.
                    case DigitButton.ring:
                        queued = ekt_decode.put_key_data(101);
                        ekt_decode.demo_type_sel(13);
                        break;
                    case DigitButton.follow:
                        queued = ekt_decode.put_key_data(102);
                        break;
                    case DigitButton.page:
                        queued = ekt_decode.put_key_data(75);
                        break;
                    case DigitButton.temporaryLeave:
                        queued = ekt_decode.put_key_data(76);
                        break;
                    case DigitButton.function:
                        queued = ekt_decode.put_key_data(67);
                        break;
                    case DigitButton.retain:
                        queued = ekt_decode.put_key_data(69);
                        ekt_decode.demo_type_sel(255);
                        LogUtils.LogInfo("点击了保留键");
                        break;
                    case DigitButton.recall:
                        queued = ekt_decode.put_key_data(77);
                        break;
                    case DigitButton.ok:
                        queued = ekt_decode.put_key_data(100);
                        break;
                }
                // The click needs a true result from put_key_data, but the timer starts either
                // way, so a refused key still closes the gate for the full interval.
                if (queued)
                {
                    PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
                }
                timer.Start();
            } 
        }
        /// <summary>
        /// Matches the main window's background and light buttons to ekt_decode.green_handset, and
        /// does nothing while SocketUtils.socket_connected is false. It looks elements up by name
        /// on Application.Current.MainWindow and casts them, so it must run on the UI thread, and
        /// it expects elements with those names and types.
        /// </summary>
        public static void SwitchMircoStatus()
        {
            System.Windows.Media.ImageBrush _image = (System.Windows.Media.ImageBrush)Application.Current.MainWindow.FindName("backgroundImage");
            ButtonEx mircoStatusRecord = (ButtonEx)Application.Current.MainWindow.FindName("Btn_Record_Light");
            ButtonEx mircoStatusMute = (ButtonEx)Application.Current.MainWindow.FindName("Btn_Mute_Light");
            if (SocketUtils.socket_connected)
            {
                // When the flag is false, only the background changes; the light icons are left as
                // they are.
                if (ekt_decode.green_handset == false)
                {
                    _image.ImageSource = new BitmapImage(new Uri(backPath + "BackGround/bg-null.png", UriKind.RelativeOrAbsolute));
                }
                else
                {
                    _image.ImageSource = new BitmapImage(new Uri(backPath + "BackGround/bg.png", UriKind.RelativeOrAbsolute));
                    mircoStatusRecord.Icon = new BitmapImage(new Uri(backPath + "Background/MuteAndRecordLight.png", UriKind.RelativeOrAbsolute));
                    mircoStatusMute.Icon = new BitmapImage(new Uri(backPath + "Background/MuteAndRecordLight.png"));
                    // When the flag is true, Stop_PlugIn and Disable_RTP_Record are also called;
                    // the argument to the second is a two-byte buffer, a space followed by a zero
                    // byte.
                    GalbevexMedia.Stop_PlugIn();
                    byte[] recordFile = System.Text.Encoding.UTF8.GetBytes(" \0");
                    GalbevexMedia.Disable_RTP_Record(recordFile);
                }
                // The same flag is copied into MircoStatus and into MainWindow's RecordStatus and
                // MuteStatus, so all three agree after each call made while connected.
                MircoStatus = ekt_decode.green_handset;
                MainWindow.RecordStatus = ekt_decode.green_handset;
                MainWindow.MuteStatus = ekt_decode.green_handset;
            }



        }
        private RelayCommand<string> keyboardCommand;
        /// <summary>
        /// Lazily created like the other commands, but its parameter is a key name string rather
        /// than a DigitButton.
        /// </summary>
        public RelayCommand<string> KeyboardCommand
        {
            get
            {
                if (keyboardCommand == null)
                {
                    keyboardCommand = new RelayCommand<string>(KeyboardPressDeal);
                }
                return keyboardCommand;
            }
            set { keyboardCommand = value; }
        }
        /// <summary>
        /// Keyboard counterpart of DigitButtonPressDeal, with no gate. The digit and star cases
        /// send the RFC 2833 event even when put_key_data returns false; only the click depends on
        /// the result. A name not listed here leaves result false, so nothing is queued or played.
        /// </summary>
        public void KeyboardPressDeal(string info)
        {
            bool result = false;
            //预先播放声音  表现为优先响应操作
            switch (info)
            {
                case "one":
                    result = ekt_decode.put_key_data(16 + 1);
                    ekt_decode.demo_type_sel(1);
                    SendRFC2833(1);
                    break;
                case "two":
                    result = ekt_decode.put_key_data(16 + 2);
                    ekt_decode.demo_type_sel(2);
                    SendRFC2833(2);
                    break;
                case "three":
                    result = ekt_decode.put_key_data(16 + 3);
                    ekt_decode.demo_type_sel(3);
                    SendRFC2833(3);
                    break;
                case "four":
                    result = ekt_decode.put_key_data(16 + 4);
                    ekt_decode.demo_type_sel(4);
                    SendRFC2833(4);
                    break;
                case "five":
                    result = ekt_decode.put_key_data(16 + 5);
                    ekt_decode.demo_type_sel(5);
                    SendRFC2833(5);
                    break;
                case "six":
                    result = ekt_decode.put_key_data(16 + 6);
                    ekt_decode.demo_type_sel(6);
                    SendRFC2833(6);
                    break;
                case "seven":
                    result = ekt_decode.put_key_data(16 + 7);
                    ekt_decode.demo_type_sel(7);
                    SendRFC2833(7);
                    break;
                case "eight":
                    result = ekt_decode.put_key_data(16 + 8);
                    ekt_decode.demo_type_sel(8);
                    SendRFC2833(8);
                    break;
                case "nine":
                    result = ekt_decode.put_key_data(16 + 9);
                    ekt_decode.demo_type_sel(9);
                    SendRFC2833(9);
                    break;
                // As in DigitButtonPressDeal, zero is queued as 26 but sent as event 0, and star
                // is queued as 27 but sent as event 10.
                case "zero":
                    result = ekt_decode.put_key_data(16 + 10);
                    ekt_decode.demo_type_sel(10);

                    SendRFC2833(0);
                    break;
                // SwitchMircoStatus runs before the key is queued and whether or not the key is
                // accepted. 16 + 55 gives 71, the same code the microphone button queues.
                case "microphone":
                    SwitchMircoStatus();
                    result = ekt_decode.put_key_data(16 + 55);
                    break;
                case "star":
                    result = ekt_decode.put_key_data(16 + 11);
                    ekt_decode.demo_type_sel(11);
                    SendRFC2833(10);
                    break;
            }
            if (result == true)
                PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
        }
        /// <summary>
        /// Digit presses produce an RFC 2833 event only when ekt_decode.RFC2833 is exactly 1; any
        /// other value sends nothing.
        /// </summary>
        private void SendRFC2833(int dit)
        {
            if (ekt_decode.RFC2833 == 1)
            {
                GalbevexMedia.Send_Dig_2833(dit);
            }
        }

    }
}
