/*
 * Drives the login window's connection to the server: input checks, TCP connect, an authentication
 * handshake, UI state and automatic reconnection. ClickLoginCommand routes button presses to
 * ButtonFunc, which starts Connect_Server or the disconnect, clear and exit paths. Connect_Server
 * validates the address, connects on a worker thread, sends an authentication string and polls
 * SocketUtils.IsTureTcpServer for up to eight seconds. The static isConnecting flag is set before
 * a connect starts and cleared on every exit from Connect_Server, so ButtonFunc and
 * StartConnectionThreadAsync never start overlapping attempts. The static socketUtils is shared
 * with the static disconnect methods other view models call.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PC8824.Model;
using PC8824.Properties;
using PC8824.Utils;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace PC8824.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        public static SavaDataModel savaData = new SavaDataModel();//只保存端IP和Port
        /// <summary>
        /// Assigned in ConnectServerAsync and used by every close path; it stays null until the
        /// first connect attempt, which is why the close calls are null-guarded.
        /// </summary>
        private static SocketUtils socketUtils;
        public static bool ClickConnect = false; //自动连接触发
        /// <summary>
        /// True from the moment ButtonFunc starts a connect until Connect_Server reaches any
        /// outcome; while it is set, new connect, Disconnect and Clear requests are ignored.
        /// </summary>
        public static bool isConnecting = false; //连接处理
        LoginModel loginModel = new LoginModel();
        #region 属性
        /// <summary>
        /// Starts with empty address fields and a red "Not Connected" status; the property values
        /// live in loginModel rather than in fields here.
        /// </summary>
        public LoginViewModel()
        {
           this.Ip = "";
           this.Port = "";
           this.ConnectStatus = "Not Connected";
            this.Color = Brushes.Red;
        }
        public String Ip
        {
            get {return loginModel.Ip;}
            set {loginModel.Ip = value;OnPropertyChanged(nameof(Ip)); }
        }

        public String Port
        {
            get { return loginModel.Port;}
            set {loginModel.Port=value;   OnPropertyChanged(nameof(Port)); }
        }

        public String ConnectStatus
        {
           get { return loginModel.ConnectStatus; }
            set { loginModel.ConnectStatus = value;  OnPropertyChanged("ConnectStatus"); }
        }

        public Brush Color
        {
            get { return loginModel.Color; }
            set {  loginModel.Color = value;  OnPropertyChanged(nameof(Color)); }
        }
        #endregion

        #region connectServer
        public async void Connect_Server()
        {
            // The decoder's lcd_buff is zeroed so that nothing from a previous session remains in
            // it.
            Array.Clear(ekt_decode.lcd_buff, 0, ekt_decode.lcd_buff.Length); //初始化清空 lcd_buff
            // The address is read directly from the window's text boxes, not from the Ip and Port
            // properties.
            string ip = MainWindow.window.ip_Content.Text;
            string port = MainWindow.window.port_Content.Text;
            LogUtils.LogInfo("ip：" + ip + ",Port：" + port);
            // Each validation failure both shows the message and clears isConnecting, because
            // ButtonFunc set the flag before calling in and no later path would reset it.
            Action<String> IpOrPortVerify = (string message) => { StringUtils.ToastShow(message);isConnecting = false; };
            if (!UrlVerifyUtils.IsLegalIpOrDomain(ip)|| string.IsNullOrEmpty(ip))
            {
                IpOrPortVerify((string)Application.Current.FindResource("Ip_Input_Error"));
                LogUtils.LogInfo("Ip Input Error!");
                return;
                
            }
            if (!UrlVerifyUtils.IsLegalPort(port) || string.IsNullOrEmpty(port))
            {
                IpOrPortVerify((string)Application.Current.FindResource("Port_Input_Error"));
                LogUtils.LogInfo("Port Input Error!"); 
                return;
                
            }
            // A socket left over from an earlier session is shut down and closed before a new one
            // is opened.
            if (SocketUtils.socket != null)
            {
                LogUtils.LogInfo("上一次socket未断开，在重连时候断开上次的socket");
                SocketUtils.socket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                SocketUtils.socket.Close();
            }

            Connecting();//开始连接

            // Runs the blocking connect on a worker thread so the UI thread stays responsive; the
            // port text has already passed IsLegalPort before it is converted to an integer.
            bool connectResult = await ConnectServerAsync(ip,Convert.ToInt32(port));//开始真正连接
            
            if (connectResult)
            {
                //发送验证字符串
                bool resule = SocketUtils.SendMessage("\u001BIPekt@vendor.example#");
                
                LogUtils.LogInfo("Authentication string bool value is " +resule.ToString()); 
                // If the authentication string cannot be sent, the status shows Connecting for
                // three more seconds before switching to Timeout.
                if (resule == false)
                {
                    Connecting();
                    await Task.Delay(3000);
                    ConnectionFailDeal();
                }
                else
                {
                    LogUtils.LogInfo("The client sends the authentication string");
                    int maxWaitTime = 8000;
                    //可以验证服务器是否合格
                    System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                    stopwatch.Start();

                    // Polls every 200 ms for at most 8000 ms, about 40 checks, waiting for
                    // SocketUtils.IsTureTcpServer to become true.
                    while (SocketUtils.IsTureTcpServer == false && stopwatch.ElapsedMilliseconds < maxWaitTime)
                    {
                        await Task.Delay(200);
                    }
                    stopwatch.Stop(); // 停止计时

                    if (SocketUtils.IsTureTcpServer)//成功连接
                    {
                        ConnectSuccessDeal();
                        SocketUtils.socket_connected = true;
                        LogUtils.LogInfo("ConnectedSuccess，Server Infamation is：" + ip + "," + port + ",Connect Spent Time:" + stopwatch.Elapsed.ToString());
                        // Only a verified connection saves the address and port to the application
                        // settings.
                        Settings.Default.IP = ip;
                        Settings.Default.Port = port;
                        Settings.Default.Save();
                        isConnecting = false;
                    }
                    else
                    {
                        ConnectionFailDeal();
                        LogUtils.LogInfo("Client timeout disconnects(8 seconds timeout)!!");
                    }
                }
            }

            else//连接TCP Socket失败
            {
                ConnectionFailDeal();
                LogUtils.LogInfo("ConnectServer Function Return False");
            }
        }
        /// <summary>
        /// 开始连接，此时断开按钮不可用，连接中设计参考NetWorkSwitchViewModel
        /// </summary>
        private void Connecting() 
        {
            MainWindow.window.Connect_Status.Text = "Connecting...";
            MainWindow.window.Connect_Status.Foreground = Brushes.Black;
            MainWindow.window.btn_DisConnect.IsEnabled = false;

        }

        /// <summary>
        /// 连接失败或断开处理
        /// </summary>
        private void ConnectionFailDeal()
        {
            // Closes the socket if one was ever created and re-enables Disconnect; the status
            // reads Timeout for every kind of failure, including an immediate refusal.
            socketUtils?.Closed(); 
            MainWindow.window.btn_DisConnect.IsEnabled = true;
            MainWindow.window.Connect_Status.Text = "Timeout";
            MainWindow.window.Connect_Status.Foreground = Brushes.Red;
            isConnecting = false;
        }

        /// <summary>
        /// 连接成功处理
        /// </summary>
        private void ConnectSuccessDeal()
        { 
            MainWindow.window.Connect_Status.Text = "Connected";
            MainWindow.window.Connect_Status.Foreground = Brushes.Green;
            // Connect and the address inputs stay disabled until a disconnect path re-enables
            // them.
            MainWindow.window.btn_Connect.IsEnabled = false;
            MainWindow.window.ip_Content.IsEnabled = false;
            MainWindow.window.port_Content.IsEnabled = false;
            MainWindow.window.btn_DisConnect.IsEnabled = true;
        }

        /// <summary>
        /// ConnectServer 异步处理
        /// </summary>
        private async Task<bool> ConnectServerAsync(string ip,int port)
        {
            bool connectResult = await Task.Run(() =>
            {
                // This runs inside Task.Run, so the static socketUtils is assigned from a worker
                // thread.
                socketUtils = SocketUtils.GetInstance();
                return socketUtils.ConnectServer(ip, port);
            });
            return connectResult; 
        }

        #endregion connectServer

        #region LoginButtonFunc
        private RelayCommand<LoginButtonType> clickLoginCommand;
        public RelayCommand<LoginButtonType> ClickLoginCommand
        {
            get
            {
                if (clickLoginCommand == null)
                    clickLoginCommand = new RelayCommand<LoginButtonType>(ButtonFunc,false);
                return clickLoginCommand;
            }
            set
            {
                clickLoginCommand = value;
            }
        }

        
        public void ButtonFunc(LoginButtonType type)
        {
            switch (type)
            {
                case LoginButtonType.Connect:
                    {
                        // Connect_Server runs synchronously up to its first await, so a validation
                        // failure has already cleared isConnecting by the time ClickConnect is
                        // set.
                        if (!isConnecting)
                        {
                            isConnecting = true;
                            Connect_Server();
                            ClickConnect = true;
                        }
                    }
                    break;
                case LoginButtonType.Disconnect:
                    {
                        // Disconnect and Clear are ignored while a connect attempt is running;
                        // Exit is always honoured.
                        if (!isConnecting) 
                        { 
                            btn_DisConnect();
                            isConnecting = false;
                        }
                        break;
                    }
                case LoginButtonType.Clear:
                    {
                        if (!isConnecting)
                        {
                            btn_Clear();
                            isConnecting = false;
                        }
                        break;
                    }
                case LoginButtonType.Exit:
                    {
                        btn_Exit();
                        break;
                    }
            }
        }
        #endregion

        #region 断线设计
        //添加Disconnect提示
        public static bool btn_DisConnect()
        {
            // Without a verified connection there is nothing to confirm, so the method returns
            // true at once; with one, it returns false if the user cancels and true after closing.
            if (SocketUtils.IsTureTcpServer)
            {

                MessageBoxResult result = MessageBox.Show((string)Application.Current.FindResource("Disconnect_Info"), (string)Application.Current.FindResource("Disconnect_Title"),MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.OK)
                {
                    socketUtils?.Closed(); 
                    MainWindow.window.btn_Connect.IsEnabled = true;
                    MainWindow.window.ip_Content.IsEnabled = true;
                    MainWindow.window.port_Content.IsEnabled = true;
                    // Clearing IsTureTcpServer marks the link as down for every check that reads
                    // it, including the loop in StartConnectionThreadAsync.
                    SocketUtils.IsTureTcpServer = false;
                    LogUtils.LogInfo("The user Disconnects(Login Window)");
                    return true;
                }
                else return false;
            }
            else return true;
        }

        /// <summary>
        /// 不需应答的断线
        /// 可用作EC主动断线，移动端switch等，不需要弹框
        /// </summary>
        public static void btn_DisConnect_NoAck()
        {
            // Does nothing unless a verified connection exists and a socket instance has been
            // created; no status text is changed.
            if (SocketUtils.IsTureTcpServer && socketUtils != null)
            {
                socketUtils.Closed();
                MainWindow.window.btn_Connect.IsEnabled = true;
                MainWindow.window.ip_Content.IsEnabled = true;
                MainWindow.window.port_Content.IsEnabled = true;
                SocketUtils.IsTureTcpServer = false;
            }
        }
        #endregion

        #region 属性值处理
        //Part two登陆界面
        private void btn_Clear()
        {
            // The fields are cleared only when btn_DisConnect returns true, that is, when no
            // verified connection exists or the user confirmed the disconnect.
            bool result = btn_DisConnect();
            if (result==true)
            {
                Ip = "";
                Port = "";
            }
        }
        #endregion
        private void btn_Exit()
        {
            MainWindow.window.Close();

        }

        //添加断线重连检测
        public async Task StartConnectionThreadAsync()
        {
            // Retry schedule: attempt 1 runs immediately; attempts 2 to 4 wait ConnectTime
            // minutes, starting at 0.2 and doubling, so 12 s, 24 s and 48 s; attempts 5 to 10 wait
            // 1 minute and later ones wait 3 minutes.
            int maxAttempts = 1;
            int attempts = 0;
            double ConnectTime = 0.2;

            // Loops until a verified connection exists; a new attempt is counted only when no
            // connect is running, and each attempt ends when Connect_Server clears isConnecting.
            while (SocketUtils.IsTureTcpServer == false)
            {
                if (!isConnecting)
                {
                    attempts++;
                    if (attempts <= maxAttempts)
                    {
                        // ButtonFunc and Connect_Server touch window controls, so the call is
                        // marshalled to the UI thread.
                        Application.Current.Dispatcher.Invoke(() => 
                        {
                            ButtonFunc(LoginButtonType.Connect);
                            LogUtils.LogInfo($"断线重连尝试第{attempts}次,用时0S");
                        });
                    }
                    else
                    {
                        if (attempts <=4)
                        {
                            await Task.Delay(TimeSpan.FromMinutes(ConnectTime));
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ButtonFunc(LoginButtonType.Connect);
                                LogUtils.LogInfo($"断线重连尝试第{attempts}次,用时{ConnectTime * 60}S");
                                // Dispatcher.Invoke is synchronous, so the doubling happens before
                                // the next pass; the log line reads the old value, giving 12, 24
                                // and 48 seconds.
                                ConnectTime = 2* ConnectTime;
                            });
                        }
                        else
                        {
                            if (attempts <= 10)
                                await Task.Delay(TimeSpan.FromMinutes(1));
                            else
                                await Task.Delay(TimeSpan.FromMinutes(3));
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ButtonFunc(LoginButtonType.Connect);
                                // The logged wait matches the delay above: 60 s up to attempt 10
                                // and 180 s after that.
                                LogUtils.LogInfo($"断线重连尝试第{attempts}次,用时" + (attempts <= 10 ? 60 : 180) + "S");
                            });
                        }
                    }
                }
            }

        }
    }
}
