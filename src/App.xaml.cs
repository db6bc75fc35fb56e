/*
 * Starts the WPF application: it keeps a single running instance, prepares local folders and
 * logging, applies the saved or system language, loads audio and record settings, and then listens
 * for audio endpoint changes. OnStartup runs these steps in a fixed order, after
 * Settings.Default.Reload, so each step reads the current saved values. Folder paths are converted
 * to bytes with CustomAudioControl.GetDiffAreaCodding before they are passed to GalbevexMedia.
 * Language switches raised through ChangeInfo.Service reach ChangeLanguage, which swaps the first
 * merged resource dictionary. OnExit releases the instance mutex and saves settings.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using log4net;
using log4net.Config;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using PC8824.Properties;
using PC8824.Utils;
using PC8824.Views;


namespace PC8824
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Named mutex kept in a field so it stays referenced until OnExit; it stays null when
        /// Constants.IsDebug is true.
        /// </summary>
        private Mutex _mutex;
        /// <summary>
        /// Empty until CreateFileDirect sets it to the LocalApplicationData\PC-8824 folder.
        /// </summary>
        public static string DirectPath = "";
        public static MMDeviceEnumerator enumerator;
        public static AudioSettingControl audioSettingControl = new AudioSettingControl();
        /// <summary>
        /// Kept as a field so the registered notification object stays referenced for the life of
        /// the app.
        /// </summary>
        DeviceNotificationCallback callback;
        public App()
        {
            // The service and its handler are set up in the constructor, so they exist before
            // LoadLanguage runs in OnStartup.
            ChangeInfo.Service = new ChangeService();
            ChangeInfo.Service.OnChangeLanguage += Service_OnChangeLanguage;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Application app = Application.Current;
            // Makes MainWindow.xaml the window WPF opens once startup finishes.
            app.StartupUri = new System.Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            //防止程序多开，一般用不到，但是以防用户使用快捷键开启程序会开启多个，
            if (!Constants.IsDebug)
            {
                // With initiallyOwned true, newMutex is false when a mutex named "PC-8824" already
                // exists, so this instance shuts down and returns before any initialization or
                // base.OnStartup.
                _mutex = new Mutex(true, "PC-8824", out bool newMutex);
                if (!newMutex)
                {
                    Application.Current.Shutdown();
                    return;
                }
            }
            PreAudioUtils.InitAudio();
            Settings.Default.Reload();
            //加载语言文件
            LoadLanguage();
            CreateFileDirect();
            //更新音频设备
            SettingWindow.UpdateDevicesList();
            //初始化自定义录制的一些部分
            CustomAudioInitialize();
            //录制路径的初始化
            RecordPathInitialize();

            MediaVolumnInitialize();

            //开始监控系统的事件
            StartService();
            // The handler is attached only here, so exceptions thrown by the earlier startup steps
            // do not pass through it.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            base.OnStartup(e);
        }

        private void CreateFileDirect()
        {
            /******文件路径划分******
             *LocalApplicationData下创建PC-8824
             *     PC-8824\logs
            *********************/
            //多个中文编码兼容
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // For example C:\Users\name\AppData\Local\PC-8824, with a logs folder created inside
            // it.
            DirectPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PC-8824");
            if (!Directory.Exists(DirectPath))
            {
                Directory.CreateDirectory(DirectPath);
            }
            //创建日志文件夹
            string logPath = Path.Combine(DirectPath, "logs");
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            string logfile = Path.Combine(logPath, "logfile.log");
            // Set before Configure so that log4net.config can use the LogFilePath property when
            // its appenders are built.
            GlobalContext.Properties["LogFilePath"] = logfile;
            // Read from the program's folder, whatever folder it was started in.
            XmlConfigurator.Configure(new System.IO.FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            // The native media library gets the log folder as bytes rather than as a .NET string.
            byte[] logPathBytes = CustomAudioControl.GetDiffAreaCodding(logPath);
            //该用c，c++传过去，避免出现编码不一致问题
            GalbevexMedia.Set_Log_Path(logPathBytes);
            //清理文件夹之前的日志文件
            FileOperatorUtils.DeleteFilesWithSuffix(logPath, "2");
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogUtils.LogInfo("发生未处理的异常" + (e.Exception?.ToString()));
            // Marking the exception handled keeps the application running after it has been
            // logged.
            e.Handled = true;
        }
        /// <summary>
        /// 开始监听设备事件
        /// </summary>
        private void StartService()
        {
            enumerator = new MMDeviceEnumerator();
            callback = new DeviceNotificationCallback(audioSettingControl);
            // Device add, remove and change notifications go to the callback, which works on the
            // shared audioSettingControl.
            enumerator.RegisterEndpointNotificationCallback(callback);
        }
        private void MediaVolumnInitialize()
        {
            // Copies the stored volumes into static fields and passes the stored log level to the
            // native library.
            RingSettingControl.RingVolume_1 = Settings.Default.RingVolume;
            RingSettingControl.MircoVolume_1 = Settings.Default.MircoVolume;
            GalbevexMedia.Set_Log_Level(Settings.Default.Log_Level);
        }
        private void CustomAudioInitialize()
        {
            CustomAudioControl.ICMMusic = Settings.Default.ICM_Change_Music;
            CustomAudioControl.COMusic = Settings.Default.CO_Change_Music;
            CustomAudioControl.ICM_Enable_Status = Settings.Default.ICMEnableStatus;
            CustomAudioControl.CO_Enable_Status = Settings.Default.COEnableStatus;
            // Stores the result of Program.GetAllMac in Constants.AuthMacAddress.
            Constants.AuthMacAddress = Program.GetAllMac();
        }

        private void RecordPathInitialize()
        {
            //默认路径初始化
            if (Settings.Default.Record_Path == "")
            {
                // 获取用户的下载文件夹路径
                string downloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

                // 在下载文件夹中创建指定名称的文件夹
                string currentFolderPath = downloadPath + "\\RecordFile";
                // Settings.Default.Record_Path is not written here, so an empty setting sends
                // every start down this branch. If creation fails, the error is only logged and
                // neither the native record path nor RecordFilePath is set.
                try
                {
                    Directory.CreateDirectory(currentFolderPath);
                    LogUtils.Log("RecordPath Folder created successfully！");
                    byte[] currentRec = CustomAudioControl.GetDiffAreaCodding(currentFolderPath);
                    GalbevexMedia.Set_RTP_Record_Path(currentRec);
                    //并且将新的录制文件夹路径赋值给录制窗口
                    RecordSettingControl.RecordFilePath = currentFolderPath;
                }
                catch (Exception ex)
                {
                    LogUtils.Log("An error occurred while creating the folder：" + ex.Message);
                }
            }
            else
            {
                // The stored path is used as it is, with no check that the folder exists.
                string recordPath = Settings.Default.Record_Path;
                //Convert GBK Data
                byte[] recordPathBytes = CustomAudioControl.GetDiffAreaCodding(recordPath);
                GalbevexMedia.Set_RTP_Record_Path(recordPathBytes);
                //将路径赋值
                RecordSettingControl.RecordFilePath = recordPath;
            }
        }
        private void LoadLanguage()
        {
            if (Settings.Default.Language == "")
            {
                string currentLanguge = StringUtils.GetCurrentSystemLanguage();
                // For example a system language of "en-US" gives "English", and any culture not
                // listed, such as "ja-JP", gives "Chinese-tw". The choice is saved, so later
                // starts take the else branch.
                string language = currentLanguge switch
                {
                    "zh-CN" => "Chinese-cn",
                    "zh-TW" => "Chinese-tw",
                    "en-US" => "English",
                    _ => "Chinese-tw",
                };
                ChangeLanguage(language);
                Settings.Default.Language = language;
                Settings.Default.Save();
            }
            else ChangeInfo.Service.ChangeLanguagePublish(Settings.Default.Language);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // The null-conditional calls cover debug runs, where no mutex was created. Any
                // exception from this block is only logged.
                _mutex?.ReleaseMutex();
                _mutex?.Close();
                base.OnExit(e);
                Settings.Default.Save();
            }
            catch (Exception ex) { LogUtils.LogInfo("开启了多个实例" + ex.Message); }
        }

        private void Service_OnChangeLanguage(string language)
        {
            ChangeLanguage(language);
        }

        public void ChangeLanguage(string language)
        {
            // Unknown names fall back to Chinese-tw. Only the first merged dictionary is replaced,
            // so the language dictionary has to sit at index 0 of the application resources.
            string source = language switch
            {
                "Chinese-cn" => "pack://application:,,,/Themes/Chinese.xaml",
                "English" => "pack://application:,,,/Themes/English.xaml",
                "Chinese-tw" => "pack://application:,,,/Themes/Chinese-tw.xaml",
                _ => "pack://application:,,,/Themes/Chinese-tw.xaml",
            };
            // 修改语言资源字典
            Current.Resources.MergedDictionaries[0].Source = new Uri(source);
        }
    }
}
