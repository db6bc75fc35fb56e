/*
 * Runs the main phone window: it builds the feature-key buttons, connects to the server, and
 * routes mouse, keyboard and bus events into the shared view model and media layer. The
 * constructor sets this window as the application's main window and registers it on the EventBus.
 * It then fills up to 24 DSS buttons from the current page's JSON file and connects using the
 * saved IP and port, or one found by PNP discovery, or else opens the login window. A one-second
 * timer drives the signal-loss indicator, and the record and mute handlers use that indicator's
 * visibility as their in-call test. Bus events are handled on the UI dispatcher, and the page
 * buttons cycle through four JSON files of key labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using PC8824.Model;
using PC8824.Properties;
using PC8824.Themes;
using PC8824.Utils;
using PC8824.ViewModel;
using PC8824.Views;
using PC8824.Views.Page;
using Settings = PC8824.Properties.Settings;

namespace PC8824
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, EventCallBack
    {
        /// <summary>
        /// Static windows and models exist once for the whole process and are created when the
        /// class is first used, before any MainWindow constructor runs; the handlers reopen them
        /// from here.
        /// </summary>
        public static LoginWindow window = new LoginWindow();
        public static SettingWindow setting = new SettingWindow();
        public static MainViewModel model = new MainViewModel();
        public static LoginViewModel loginViewModel = new LoginViewModel();
        /// <summary>
        /// Key labels for the page in Constants.CurrentFeatureKeyIndex, read from
        /// "appsettings&lt;n&gt;.json"; the constructor checks it for null before applying it, and
        /// the page buttons replace it.
        /// </summary>
        public static SavaDataModel dataModel = SavaDataUtils.LoadDataFromJson("appsettings" + Constants.CurrentFeatureKeyIndex + ".json");
        /// <summary>
        /// Output and input device indexes shared through static state; the constructor sets all
        /// three to -1 and then DealMediaIndex replaces them from the saved audio choices.
        /// </summary>
        static public int ring_interface = 0,receive_interface = 0, mic_interface = 0;  /* phone device interface */
        public static GalbevexMedia tmedia = new GalbevexMedia();

        /// <summary>
        /// The incoming-call toast from ShowCallWinDow, kept so that Enter, the microphone click or
        /// the next call event can close it.
        /// </summary>
        NotifyWindow notifyWindow;
        System.Windows.Threading.DispatcherTimer GlobalMainWindowTimer;

        /// <summary>
        /// The constructor fills only the first 24 slots, from Dss_1_Content to Dss_24_Content; the
        /// remaining slots stay null.
        /// </summary>
        public static Button[] DssButton = new Button[33];
        public static TextBox  LcdTextBox;
        public static ButtonEx hook;
        /* control with mouse */
        public static Button CurrentRightButton;

        /// <summary>
        /// Set from each Calling event; true means a call toast should be shown rather than closed.
        /// </summary>
        public bool isToastWindow = false;
        /// <summary>
        /// Toggle states read by the record and mute handlers to choose start or stop; they are
        /// static so DealRecordException can read RecordStatus.
        /// </summary>
        public static bool RecordStatus = false;
        public static bool MuteStatus = false;

        public MainWindow()
        {
            // The login and setting windows in the static fields were created first; the phone
            // window must be the one that the code finds as MainWindow.
            Application.Current.MainWindow = this;
            // Pairs with EventBus.unregister in OnClosed; after this, bus events reach
            // EventCallBack.handle.
            EventBus.register(this);
            InitializeComponent();
            // Static references let other classes write to the LCD and hook controls without
            // holding this window.
            LcdTextBox = LcdBox;
            hook = GrayLight;

            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // Ticks every second on the UI thread and refreshes the signal-loss indicator in
            // Timer_Tick.
            GlobalMainWindowTimer = new System.Windows.Threading.DispatcherTimer();
            GlobalMainWindowTimer.Interval = TimeSpan.FromMilliseconds(1000);
            GlobalMainWindowTimer.Tick += Timer_Tick;
            GlobalMainWindowTimer.Start();
            // The bindings use this new instance, while the key handlers call the static model
            // field.
            this.DataContext = new MainViewModel();
            ekt_decode.init_ekt_decode();
            /* device interface init */
            mic_interface = receive_interface = ring_interface = -1;

            // The loop turns i = 0 into "Dss_1_Content" and i = 23 into "Dss_24_Content". FindName
            // goes through Application.Current.MainWindow, so it only works because that was set
            // to this window above.
            for (byte i = 0; i < 24; i++)
            {
                string id = $"Dss_{i + 1}_Content";
                DssButton[i] = (Button)Application.Current.MainWindow.FindName(id);
            }

            // When the JSON file could not be loaded, the buttons keep the labels from XAML.
            if (dataModel != null)
            {
                SavaDataUtils.GetDssContent(ref DssButton,dataModel);
            }
            /* 如果有ip和端口的持久性数据 */
            if (Settings.Default.IP != "" && Settings.Default.Port != "")
            {
                window.ip_Content.Text = Settings.Default.IP;
                window.port_Content.Text = Settings.Default.Port;
                // A connect is issued only when both IP and Port are non-empty, and the fields are
                // filled first because the login model reads them from the window.
                loginViewModel.ButtonFunc(LoginButtonType.Connect);  /* 自动连接 */
            }
            else
            {
                // PNP discovery: each pass sends a probe, waits 50 ms and reads the reply that
                // PNPUtils stores. Only passes whose send result is 0 or 1 count toward the limit
                // of three. After the third such pass the code waits two seconds and then opens
                // the login window for manual entry.
                int maxCount = 3;
                int cnt = 0;
                while (true)
                {
                    int ret = PNPUtils.SendPNPMessageToPhysicalInterfaces();
                    Thread.Sleep(50);
                    string message = PNPUtils.receivedMessage;
                    if (message != null && !message.Equals(""))
                    {
                        string[] address = message.Split(":",StringSplitOptions.None);
                        window.ip_Content.Text = address[0];
                        window.port_Content.Text = address[1];
                        /* 如果内存中有值，直接连接 */
                        loginViewModel.ButtonFunc(LoginButtonType.Connect);
                        LogUtils.LogInfo("PNP Function Success!");
                        break;
                    }
                    else
                    {
                        if (ret == 0 || ret == 1)
                        {
                            if (++cnt >= maxCount)
                            {
                                Thread.Sleep(2000);
                                btn_login_Click(null,null);
                                LogUtils.LogInfo("PNP Function Fail!");
                                break;
                            }
                        }
                    }
                }
            }
            // Device indexes are resolved after the connection step, so the -1 values set above
            // hold until here.
            DealMediaIndex();
            ShowLicenseView();
            LogUtils.LogInfo("Main Window Initialization Successful!!");
        }
        /// <summary>
        /// Each saved device name is turned into a device index through GetSelectedIndex. The
        /// call-record list uses the output mapping table, and the ringtone and call-play lists use
        /// the input one.
        /// </summary>
        private void DealMediaIndex()
        {
            ring_interface = GetSelectedIndex(Settings.Default.SelectedRingtone, AudioSettingControl.RingtoneSources);
            receive_interface = GetSelectedIndex(Settings.Default.SelectedCallPlay, AudioSettingControl.CallPlaySources);
            mic_interface = GetSelectedIndex(Settings.Default.SelectedCallRecord, AudioSettingControl.CallRecordSources);
        }
        /// <summary>
        /// The result is the position of the saved name in the list, passed through the
        /// StringMatchUtils tables. For example, a name at position 2 in CallPlaySources gives
        /// GetIndexTable(getCurrentIndex(2)). An empty name, or a name not in the list, gives -1. A
        /// null name or a null list gives 0.
        /// </summary>
        private int GetSelectedIndex(string selectedValue, List<string> sourceList)
        {
            if (selectedValue != null && sourceList != null)
            {
                if (!string.IsNullOrEmpty(selectedValue) && sourceList.Contains(selectedValue))
                {
                    int index = sourceList.IndexOf(selectedValue);
                    if (index >= 0)
                    {
                        // The list is compared by reference, so only the exact CallRecordSources
                        // instance takes the *Out tables.
                        if (sourceList == AudioSettingControl.CallRecordSources)
                        {
                            return (int)StringMatchUtils.GetIndexTableOut(StringMatchUtils.getCurrentIndexOut(index));
                        }
                        else
                        {
                            return (int)StringMatchUtils.GetIndexTable(StringMatchUtils.getCurrentIndex(index));
                        }
                    }
                }
                return -1;
            }
            else
            {
                LogUtils.LogInfo($"GetSelectedIndex hava value is null");
                return 0;
            }
        }

        /* 移动主窗口 */
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove may only be called while the left button is held down, so the check comes
            // first.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
        private int titleBarClicks = 0;
        /// <summary>
        /// Each click starts its own 300 ms timer, and that timer resets the click count when it
        /// fires. A second click before then makes the count even, counts as a double click, and
        /// sets the window to Normal.
        /// </summary>
        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            titleBarClicks++;
            var timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (s, e1) =>
            {
                timer.IsEnabled = false;
                titleBarClicks = 0;
            };
            timer.IsEnabled = true;
            if (titleBarClicks % 2 == 0)
            {
                timer.IsEnabled = false;
                titleBarClicks = 0;
                this.WindowState = (this.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Normal;
            }
        }

        private void btn_min_Click(object sender, RoutedEventArgs e)
        {
            // The tray icon is created only once, on the first minimize, while TrayUtils.trayUtils
            // is still null. Minimizing also closes any open missed-call popup.
            this.WindowState = WindowState.Minimized;
            LogUtils.LogInfo($"User Setting MainWindow Minimized");
            if (TrayUtils.trayUtils == null)
            {
                TrayUtils.GetInstance(this).InitialTray();
            }
            if (missedCall != null)
            {
                missedCall.Close();
            }
        }

        PC8824.Utils.RtpLossUtils rtp = new RtpLossUtils();
        private void Timer_Tick(object sender, EventArgs e)
        {
            // While a call is active, the RTP-loss helper updates the Signal_Loss control. When
            // idle it is hidden, and the record and mute buttons use that hidden state to refuse
            // to act.
            if (!ekt_decode.phone_idle)
            {
                rtp.DisplaySignalUI(Signal_Loss);
            }
            else
            {
                this.Signal_Loss.Visibility = Visibility.Hidden;
            }
        }

        private void btn_setting_Click(object sender, RoutedEventArgs e)
        {
            // The static windows are only null-checked and never recreated here, so the same
            // instances are shown and activated again.
            if (setting==null)
            {
                setting = new SettingWindow();
            }
            setting.Show();
            setting.Activate();
        }

        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before the login window is shown.
            LoginViewModel.ClickConnect = false;
            if (window == null)
            {
                window = new LoginWindow();
            }
            window.Show();
            window.Activate();
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // With a socket in place, the exit goes through the ExitAppWindow prompt. Without one,
            // the application shuts down at once.
            if (SocketUtils.socket != null)
            {
                var exitWindow = new ExitAppWindow(MessageBoxInfo.ExitWindow);
                exitWindow.Show();
            }
            else
            {
                if (SocketUtils.socket != null)
                {
                    if (SocketUtils.socket.Connected)
                        SocketUtils.socket.Close();
                }
                Application.Current.Shutdown();
                LogUtils.LogInfo($"User Exit App(Not Connected)");
            }
        }

        private void btn_ReConnect_Click(object sender, RoutedEventArgs e)
        {
            // Both fields are read from the login window, even when it is hidden. With no socket,
            // a reconnect prompt is shown. With a socket, the LCD is cleared and the reset and
            // equipment codes are sent.
            if (window.ip_Content.Text.Length != 0 && window.port_Content.Text.Length != 0)
            {
                if (SocketUtils.socket == null)
                {
                    var reconnectWindow = new ExitAppWindow(MessageBoxInfo.ReconnectWindow);
                    reconnectWindow.Show();
                }
                else
                {
                    LcdTextBox?.Clear();
                    SendInfoToServer.Send_Rese_equip_code();
                    LogUtils.LogInfo($"Reset code & Equipment code  send success");
                }
            }
            else
            {
                StringUtils.ToastShow((String)FindResource("Input_ip_port"));
            }
        }

        private void OpenDialog(object sender, RoutedEventArgs e)
        {
            DialogWindow dialog = new DialogWindow();
            // The caret is placed at the end of the existing label. Focus is posted to the
            // dispatcher so it runs once ShowDialog has opened the dialog and is running its
            // message loop.
            dialog.Owner = Window.GetWindow(this); // 将对话框设置为模态
            if (CurrentRightButton != null)
            {
                string existingText = (string)CurrentRightButton.Content;
                dialog.inputBox.Text = existingText; // 设置编辑框的文本为选中按钮的文本
                dialog.inputBox.Select(existingText.Length, 0);
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => dialog.inputBox.Focus()));
                if (dialog.ShowDialog() == true)
                {
                    // 获取编辑框中的文本
                    string newText = dialog.inputBox.Text;
                }
            }
            else
            {
                LogUtils.LogInfo($"(MainWindow)CurrentRightButton is null");
            }
        }
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentRightButton != null)
            {
                // The digits are taken from the button name and then offset by the page.
                string buttonName= CurrentRightButton.Name;
                // Resets the label to the key's number on this page, as GetDssContent numbers it:
                // "Dss_12_Content" becomes "12" on page 1 and "36" on page 2.
                CurrentRightButton.Content = (int.Parse(new string(buttonName.Where(char.IsDigit).Take(6).ToArray())) + (Constants.CurrentFeatureKeyIndex - 1) * 24).ToString();
                CurrentRightButton.ToolTip = CurrentRightButton.Content;
                SavaDataUtils.SaveDssDate();
            }
        }
        private void CurrentButton(object sender, MouseButtonEventArgs e)
        {
            // Records which DSS button the mouse acted on, so that OpenDialog and
            // DeleteMenuItem_Click know their target. It becomes null if the sender is not a
            // Button.
            CurrentRightButton = sender as Button;
            if (CurrentRightButton != null)
            {
                string buttonName = CurrentRightButton.Name;
            }
        }
        private void TextBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled stops the text box from scrolling with the mouse
            // wheel.
            e.Handled = true;
        }


        /// <summary>
        /// Toggles call recording, and only while Signal_Loss is visible, which is Timer_Tick's
        /// sign of a non-idle phone. While ekt_decode.record_flag is set, a message box reports
        /// that recording is already running and nothing is toggled. A click starts a 600 ms
        /// lockout and toggles only after it ends. Clicks that land during the lockout are logged
        /// and dropped, so the icon changes about 0.6 s after the click.
        /// </summary>
        private async void btn_Calling_Record(object sender, RoutedEventArgs e)
        {
            /*播放声音时静音*/
            if (SocketUtils.socket_connected)
            {
                PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
            }
            if (this.Signal_Loss.IsVisible)
            {
                if (ekt_decode.record_flag)
                {
                    MessageBox.Show((string)FindResource("Auto_Recording"));
                    return;
                }

                if (isRecordButtonClickable)
                {
                    isRecordButtonClickable = false; // Disable button click immediately
                    await Task.Delay(600); // Wait for 600 milliseconds
                    isRecordButtonClickable = true; // Enable button click after the delay
                    if (!RecordStatus)
                    {
                        LogUtils.LogInfo($"Start Record");
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/DefaultUI/Background/RedMuteAndRecordLight.png");
                        bitmapImage.EndInit();

                        Btn_Record_Light.Icon = bitmapImage;
                        RecordStatus = true;
                        GalbevexMedia.Enable_RTP_Record();
                    }
                    else
                    {
                        LogUtils.LogInfo($"End Record");
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/DefaultUI/Background/MuteAndRecordLight.png");
                        bitmapImage.EndInit();

                        Btn_Record_Light.Icon = bitmapImage;
                        // Disable_RTP_Record is passed a new 1000-byte buffer on each stop.
                        byte[] recordFile = new byte[1000]; /* for ppp only , not used at present */
                        GalbevexMedia.Disable_RTP_Record(recordFile);
                        RecordStatus = false;
                    }
                }
                else
                {
                    LogUtils.LogInfo($"(Frequent clicks)Unable to record");
                    return;
                }

            }
            else
            {
                LogUtils.LogInfo($"You can't record when you're not on the phone");
                return;
            }
        }

        /// <summary>
        /// Calls Enable_RTP_Record again whenever RecordStatus says recording is on, so the media
        /// layer can be brought back in line with the flag after an interruption; when the flag is
        /// off, nothing happens.
        /// </summary>
        public static void DealRecordException()
        {
            if (RecordStatus)
            {
                GalbevexMedia.Enable_RTP_Record();
            }
        }
        private bool isRecordButtonClickable = true;
        private bool isMuteButtonClickable = true;
        /// <summary>
        /// Mute follows the same pattern as record: it acts only while Signal_Loss is visible, uses
        /// a 600 ms lockout before toggling, and switches the icon between red and normal. Starting
        /// mute calls Start_PlugIn and stopping it calls Stop_PlugIn, with MuteStatus tracking
        /// which was last done.
        /// </summary>
        private async void btn_Calling_Mute(object sender, RoutedEventArgs e)
        {
            /*播放声音时静音*/
            if (SocketUtils.socket_connected)
            {
                PreAudioUtils.ButtonFunction(PreAudioUtils.playerAudio, PreAudioUtils.ismute);
            }
            if (this.Signal_Loss.IsVisible)
            {
                if (isMuteButtonClickable)
                {
                    isMuteButtonClickable = false; // Disable button click immediately
                    await Task.Delay(600); // Wait for 600 milliseconds
                    isMuteButtonClickable = true; // Enable button click after the delay
                    if (!MuteStatus)
                    {
                        LogUtils.LogInfo($"Start Mute");
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/DefaultUI/Background/RedMuteAndRecordLight.png");
                        bitmapImage.EndInit();

                        Btn_Mute_Light.Icon = bitmapImage;

                        // Mute starts the plug-in with ring\EKTWAV29.bin in the program's folder
                        // and type 1; unmute stops it.
                        string wfile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ring", "EKTWAV29.bin");
                        /* 防止出现乱码 */
                        // The full path goes in the system's code page, as the library's other paths do.
                        byte[] filename = CustomAudioControl.GetDiffAreaCodding(wfile);
                        int type = 1;

                        GalbevexMedia.Start_PlugIn(filename, type);
                        MuteStatus = true;
                    }
                    else
                    {
                        LogUtils.LogInfo($"End Mute");
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/DefaultUI/Background/MuteAndRecordLight.png");
                        bitmapImage.EndInit();

                        Btn_Mute_Light.Icon = bitmapImage;
                        GalbevexMedia.Stop_PlugIn();
                        MuteStatus = false;
                    }
                }
                else
                {
                    LogUtils.LogInfo($"(Frequent clicks)Unable to Mute");
                    return;
                }
            }
            else
            {
                LogUtils.LogInfo($"You can't Mute when you're not on the phone");
                return;
            }
        }

        private void Microphone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the handset control sends the microphone key to the model and also closes
            // any call toast.
            model.DigitButtonPressDeal(DigitButton.microphone);
            if (notifyWindow != null)
                notifyWindow.Close();
        }


        private void Btn_GetTextBlock(object sender, MouseButtonEventArgs e)
        {
            // Text blocks drawn over the keypad forward their key through btn_Retain's command,
            // and tb_Recall goes through btn_Recall's. e.Handled stops the click from bubbling
            // further. Names not listed do nothing, and a sender that is not a TextBlock makes the
            // cast throw.
            var textBlock = (TextBlock)sender;

            switch (textBlock.Name)
            {
                case "tb_One":
                    btn_Retain.Command.Execute(DigitButton.one);
                    e.Handled = true;
                    break;
                case "tb_Two":
                    btn_Retain.Command.Execute(DigitButton.two);
                    e.Handled = true;
                    break;
                case "tb_Three":
                    btn_Retain.Command.Execute(DigitButton.three);
                    e.Handled = true;
                    break;
                case "tb_Four":
                    btn_Retain.Command.Execute(DigitButton.four);
                    e.Handled = true;
                    break;
                case "tb_Five":
                    btn_Retain.Command.Execute(DigitButton.five);
                    e.Handled = true;
                    break;
                case "tb_Six":
                    btn_Retain.Command.Execute(DigitButton.six);
                    e.Handled = true;
                    break;
                case "tb_Seven":
                    btn_Retain.Command.Execute(DigitButton.seven);
                    e.Handled = true;
                    break;
                case "tb_Night":
                    btn_Retain.Command.Execute(DigitButton.eight);
                    e.Handled = true;
                    break;
                case "tb_Nine":
                    btn_Retain.Command.Execute(DigitButton.nine);
                    e.Handled = true;
                    break;
                case "tb_Zero":
                    btn_Retain.Command.Execute(DigitButton.zero);
                    e.Handled = true;
                    break;
                case "tb_Jing":
                    btn_Retain.Command.Execute(DigitButton.jing);
                    e.Handled = true;
                    break;
                case "tb_Star":
                    btn_Retain.Command.Execute(DigitButton.star);
                    e.Handled = true;
                    break;
                case "tb_Retain":
                    btn_Retain.Command.Execute(DigitButton.retain);
                    e.Handled = true;
                    break;
                case "tb_Recall":
                    btn_Recall.Command.Execute(DigitButton.recall);
                    e.Handled = true;
                    break;
            }
        }
        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter sends the microphone key only while ekt_decode.green_handset is set, but
                // it always closes the toast and is always swallowed.
                case Key.Enter:
                    if (ekt_decode.green_handset)
                    {
                        model.DigitButtonPressDeal(DigitButton.microphone);
                    }
                    CloseNotifyWindow();
                    e.Handled = true;
                    break;
                case Key.Space:
                    model.DigitButtonPressDeal(DigitButton.retain);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // Escape sends the microphone key only while green_handset is clear, and it is
                    // marked handled only in that case.
                    if (!ekt_decode.green_handset)
                    {
                        model.DigitButtonPressDeal(DigitButton.microphone);
                        e.Handled = true;
                    }
                    break;
                case Key.Delete:
                    // Needs exactly Ctrl. Ctrl+Shift+Delete, or Delete alone, returns without
                    // resetting the app data.
                    if (Keyboard.Modifiers != ModifierKeys.Control)
                        return;
                    FileOperatorUtils.Restart_App_Data();
                    break;
                default:
                    break;
            }
        }

        private void CloseNotifyWindow()
        {
            if (notifyWindow != null)
                notifyWindow.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing this window saves its window info and then shuts down the whole application,
            // whatever other windows are open.
            base.OnClosing(e);
            SavaDataUtils.SaveWindowInfo();
            Application.Current.Shutdown();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is picked at load; the advanced page swaps it by name. When it is off,
            // Enter and Space are swallowed so they never press the focused button.
            if (Settings.Default.Keyboard_Events == true)
            {
                PreviewKeyDown += new KeyEventHandler(Window_PreviewKeyDown);
            }
            else
            {
                PreviewKeyDown += new KeyEventHandler(Window_PreviewKeyDownNoShortcuts);
            }
        }
        public void Window_PreviewKeyDownNoShortcuts(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        void EventCallBack.handle(EventMessage eventMessage)
        {
            // All work is queued on this window's dispatcher, so the UI calls below run on the UI
            // thread whichever thread posts the event.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (eventMessage.eventType)
                {
                    case EventType.LossCall:
                        // With a no-answer count of zero, the event is ignored. Otherwise the
                        // missed-call window is reused, unless it is null or no longer loaded,
                        // since a closed WPF window cannot be shown again.
                        if (ekt_decode.no_answer_cnt == 0)
                        {
                            break;
                        }
                        if (missedCall == null || !missedCall.IsLoaded)
                        {
                            missedCall = new MissedCallNotifyWindow();
                        }

                        // While Constants.IsDebug is set, no pop-ups are shown.
                        if (!Constants.IsDebug)
                        {
                            missedCall.Show();
                        }
                        break;
                    case EventType.Calling:
                        // The event data must be a bool, or the cast throws. Auto-answer presses
                        // the microphone key only when both IsAutoRespose and IsDebug are set.
                        isToastWindow = (bool)eventMessage.data;
                        if (isToastWindow)
                        {
                            /* 自动应答 */
                            if (Constants.IsAutoRespose && Constants.IsDebug)
                            {
                                model.DigitButtonPressDeal(DigitButton.microphone);
                            }
                        }
                        if (!Constants.IsDebug)
                        {
                            ShowCallWinDow();
                        }
                        break;
                    case EventType.Broadcast:
                        // Broadcast and Reminder both restore and activate the main window.
                        this.Show();
                        this.WindowState = WindowState.Normal;
                        this.Activate();
                        break;
                    case EventType.Reminder:
                        this.Show();
                        this.WindowState = WindowState.Normal;
                        this.Activate();
                        break;
                }

            }));
        }
       

        private void ShowCallWinDow()
        {
            // When the phone is not idle, the lambda waits one second before reading the caller
            // fields. If both the caller id and the name are empty, it restores the main window
            // instead of opening a toast. Otherwise the toast shows the id and name on two lines
            // and is kept in notifyWindow. When the event says no toast is wanted, any open toast
            // is closed.
            Action action = async () =>
            {
                if (!ekt_decode.phone_idle)
                    await Task.Delay(TimeSpan.FromSeconds(1));
                if (String.IsNullOrEmpty(ekt_decode.callerid) && String.IsNullOrEmpty(ekt_decode.chinese_name))
                {
                    this.Show();
                    this.WindowState = WindowState.Normal;
                    this.Activate();
                }
                else
                {
                    notifyWindow = new NotifyWindow(ekt_decode.callerid + "\n" + ekt_decode.chinese_name, this);                   
                }
            };

            if (isToastWindow)
            {
                action();
            }
            else
            {
                CloseNotifyWindow();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unregistering stops the bus from calling handle on a closed window.
            EventBus.unregister(this);
        }

        /* 授权超时显示信息 */
        private void ShowLicenseView()
        {
            // A timestamp of 0 means no notice is pending. Once the stored time is past, the
            // notice is shown, the value is reset to 0 and saved, so it appears once.
            if (PC8824.Properties.Settings.Default.License_Timestamp != 0)
            {
                long pastTimestamp = Settings.Default.License_Timestamp;

                if (StringUtils.IsTimestampInPast(DateTime.Now, pastTimestamp))
                {
                    LicenceNotifyWindow licenceNotifyWindow = new LicenceNotifyWindow();
                    licenceNotifyWindow.Show();
                    Settings.Default.License_Timestamp = 0;
                    Settings.Default.Save();
                    LogUtils.LogInfo($"License Notify And Timestamp Value is 0");
                }
                else
                {
                    LogUtils.LogInfo($"The timeout time has not expired");
                }
            }
            else
            {
                LogUtils.LogInfo($"License_Timestamp is 0 !");
            }
        }

        private void btn_featureKey_next_page(object sender, RoutedEventArgs e)
        {
            /* 使能下一个索引的属性 */
            if (++Constants.CurrentFeatureKeyIndex > 4) Constants.CurrentFeatureKeyIndex = 1;
            dataModel = SavaDataUtils.LoadDataFromJson("appsettings" + Constants.CurrentFeatureKeyIndex + ".json");
            SavaDataUtils.GetDssContent(ref DssButton, dataModel);
            SavaDataUtils.SaveDssDate();

        }

        private void btn_featureKey_pre_page(object sender, RoutedEventArgs e)
        {
            List<string> paths = BGSwitchUtils.GetAllImageAndButtonExPaths(Root, "DefaultUI");
            // The previous-page button also restores the default background, resetting backPath
            // and the bg.png image before it changes page.
            MainViewModel.backPath = "pack://application:,,,/Resources/DefaultUI/";
            String imgPath = MainViewModel.backPath + "BackGround/bg.png";

            BitmapImage backImg = new BitmapImage();
            backImg.BeginInit();
            backImg.UriSource = new Uri(imgPath, UriKind.RelativeOrAbsolute);
            backImg.EndInit();
            backgroundImage.ImageSource = backImg;

            // Going back from page 1 wraps to page 4, and the page is then loaded and saved just
            // as in the next-page handler.
            if (--Constants.CurrentFeatureKeyIndex < 1)
                Constants.CurrentFeatureKeyIndex = 4;
            dataModel = SavaDataUtils.LoadDataFromJson("appsettings" + Constants.CurrentFeatureKeyIndex + ".json");
            SavaDataUtils.GetDssContent(ref DssButton, dataModel);
            SavaDataUtils.SaveDssDate();
        }


        #region SideWindows
        private SideWindow sideWindow;
        private SideWindow leftWindow;
        /// <summary>
        /// Keeps the side panels docked: sideWindow sits on the right edge and leftWindow flush
        /// against the left edge, both aligned to this window's top.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            if (sideWindow != null)
            {
                sideWindow.Top = this.Top;
                sideWindow.Left = this.Left + this.Width;
            }

            if (leftWindow != null)
            {
                leftWindow.Top = this.Top;
                leftWindow.Left = this.Left - leftWindow.Width;
            }
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sideWindow != null)
            {
                // On resize, the right panel matches the full height and the left panel is 10
                // units shorter; both are moved back to the edges.
                sideWindow.Height = this.Height;
                sideWindow.Left = this.Left + this.Width;
            }

            if (leftWindow != null)
            {
                leftWindow.Height = this.Height - 10;
                leftWindow.Left = this.Left - leftWindow.Width;
            }
        }
        #endregion
        /// <summary>
        /// Reused across missed-call events and closed when the window is minimized.
        /// </summary>
        private MissedCallNotifyWindow missedCall;
    }

}
