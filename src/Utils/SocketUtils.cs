/*
 * Keeps one TCP client connection to a server and carries NUL-terminated ASCII JSON over it.
 * ConnectServer resolves the host and binds the socket. It sets keep-alive, waits up to five
 * seconds for the connect, and then starts a receive loop. ReceivedCallBack splits each read into
 * JSON objects, deserializes them as MessageModel and adds them to Constants.messageQueue, then
 * starts the next read. ProcessMessageQueue drains that queue in an endless loop and dispatches on
 * the event name. The LINKID reply sets link_id, which send_key_event and encode_info_data put in
 * front of their payloads. ChangeButtonName resets call state and the window to the disconnected
 * look and closes the socket; the socket, buffer and flags are static and shared by every path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using PC8824.Model;
using PC8824.Themes;
using PC8824.Utils;
using PC8824.Views;
using PC8824.Views.Page;
using Path = System.IO.Path;
using System.Windows.Interop;
using System.Net.NetworkInformation;

namespace PC8824.Utils
{
    public class SocketUtils
    {
        /// <summary>
        /// Guards only the lazy creation in GetInstance; the static connection fields are read and
        /// written without it.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// 接受数据的大小设置
        /// </summary>
        private static byte[] recvBuffer = new byte[4096];
        /// <summary>
        /// What a read left after its last whole message, kept for the next read.
        /// </summary>
        private static String rx_pending = "";

        /// <summary>
        /// Replaced by each ConnectServer call and set to null by Closed; SendMessage and
        /// SendEvtInfoMessage check it before sending.
        /// </summary>
        public static Socket socket;

        /// <summary>
        /// Local address the connection was bound to, set only after a successful connect.
        /// </summary>
        public static String SourceIp = "";
        /// <summary>
        /// Set true by each ReceivedCallBack on a connected socket; set false on a zero-byte read,
        /// a receive error, a failed send, Closed and ChangeButtonName.
        /// </summary>
        public static bool socket_connected = false;
        /// <summary>
        /// Together with send_callback_cnt, counts sends started and sends completed, for the log
        /// only.
        /// </summary>
        private static int send_packet_cnt = 0;
        private static int send_callback_cnt = 0;

        /// <summary>
        /// ccb_verison, allow_mac and ext_localNumber are filled only by a VERSION message.
        /// </summary>
        public static String ccb_verison = "";
        public static String allow_mac = "";
        public static String ext_localNumber = "";
        /// <summary>
        /// Set true when RTPCMD arrives and cleared on every disconnect path. A zero-byte read
        /// resets the UI at once while it is true, and only after a 5 s wait otherwise.
        /// </summary>
        public static bool IsTureTcpServer = false;

        /// <summary>
        /// Started on LINKID and stopped on RTPCMD, so the log shows the time between those two
        /// replies.
        /// </summary>
        private static Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Communication ID built from the server's LINKID reply plus a random part; its four bytes
        /// open every payload built by send_key_event and encode_info_data.
        /// </summary>
        public static int link_id;
        /// <summary>
        /// The server-assigned ID with the bits that mask 0x7F0FFF00 clears set to zero.
        /// </summary>
        public static int real_link_id;


        private static SocketUtils socketUtils;

        /// <summary>
        /// Lazily creates the shared instance used by ChangeButtonName to call Closed.
        /// </summary>
        public static SocketUtils GetInstance()
        {
            lock (padlock)
            {
                if (socketUtils == null)
                {
                    socketUtils = new SocketUtils();
                }
                return socketUtils;
            }
        }

        /// <summary>
        /// Numbers received messages in the log; it is counted per instance, unlike the static send
        /// counters.
        /// </summary>
        private int ReceivedPacketCount = 0;
        public SocketUtils()
        {
        }

        /// <summary>
        /// 连接服务器
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<bool> ConnectServer(String ip, int port)
        {
            // Each call replaces the shared socket with a new IPv4 TCP socket before the host is
            // resolved.
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress address;
            try
            {
                // A domain name resolves to its IPv4 address; an address typed as digits stays as it is.
                address = (await Dns.GetHostAddressesAsync(ip)).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (Exception ex)
            {
                // A name that does not resolve, or has no IPv4 address, fails like a refused connect.
                LogUtils.LogInfo("SocketUtils ConnectServer resolve failed: " + ex.Message);
                return false;
            }
            // Built from the resolved IPv4 address, because the socket was created for
            // InterNetwork only.
            IPEndPoint endpoint = new IPEndPoint(address, port);

            // Binds to any local address and a port chosen by the system before connecting.
            socket.Bind(new IPEndPoint(IPAddress.Any, 0));

            // GetKeepAliveConfig(1, 15000, 1000) turns keep-alive on, sends the first probe after
            // 15000 ms idle, and repeats it every 1000 ms. A dead peer then surfaces as a receive
            // error, which ReceivedCallBack treats as a keep-alive disconnect.
            socket.IOControl(IOControlCode.KeepAliveValues, GetKeepAliveConfig(1, 15000, 1000), null);

            // ConnectCallback only logs. The result's wait handle is awaited on a pool thread for
            // at most 5000 ms, so the caller's thread is not blocked while the connect runs.
            IAsyncResult result = socket.BeginConnect(endpoint, new AsyncCallback(ConnectCallback), socket);

            // A connect that completed but failed, such as a refused one, is no success.
            bool success = await Task.Run(() => result.AsyncWaitHandle.WaitOne(5000, true)) && socket.Connected;
            LogUtils.LogInfo("SocketUtils ConnectServer success is " + success);
            if (success)
            {

                // Records the bound local address, because the bind used IPAddress.Any and the
                // real address is known only after connecting.
                if (socket.LocalEndPoint is IPEndPoint LocalEndPoint)
                {
                    SourceIp = LocalEndPoint.Address.ToString();
                }
                // Clears any partial message left from an earlier connection, so it is not joined
                // to the first text of this one.
                rx_pending = "";

                // Starts the receive loop, passing the socket as state; ReceivedCallBack starts
                // the next read after each nonzero one.
                socket.BeginReceive(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, new AsyncCallback(ReceivedCallBack), socket);


                LogUtils.LogInfo("success is ture");
                LogUtils.LogInfo("SocketUtils ConnectServer result.IsCompleted is " + result.IsCompleted);


            }
            else
            {
                LogUtils.LogInfo("success is false");
                LogUtils.LogInfo("SocketUtils ConnectServer result.IsCompleted is " + result.IsCompleted);
            }
            return success;
        }

        /// <summary>
        /// Only logs; success is judged in ConnectServer from the wait handle and socket.Connected.
        /// </summary>
        private void ConnectCallback(IAsyncResult asyncConnect)
        {
            LogUtils.LogInfo("Execute connectCallback Function");

        }
        /// <summary>
        /// Counts completed sends for the log.
        /// </summary>
        private static void SendCallback(IAsyncResult asyncConnect)
        {
            send_callback_cnt++;
            LogUtils.LogInfo("Send success packet:" + send_callback_cnt);
        }

        /// <summary>
        /// Builds the 12-byte keep-alive structure as three 32-bit values in BitConverter byte
        /// order, at offsets 0, 4 and 8. For example, (1, 15000, 1000) gives on, 15000 ms idle time
        /// and 1000 ms probe interval.
        /// </summary>
        private static byte[] GetKeepAliveConfig(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            byte[] keepAliveConfig = new byte[12];

            // Set onOff
            BitConverter.GetBytes(onOff).CopyTo(keepAliveConfig, 0);

            // Set keepAliveTime
            BitConverter.GetBytes(keepAliveTime).CopyTo(keepAliveConfig, 4);

            // Set keepAliveInterval
            BitConverter.GetBytes(keepAliveInterval).CopyTo(keepAliveConfig, 8);

            return keepAliveConfig;
        }
        /// <summary>
        /// socket线程关闭
        /// </summary>
        public void Closed()
        {
            // Shuts down both directions only while connected, then closes. Clearing the static
            // field afterwards makes later sends see no socket.
            if (socket != null)
            {
                //将Socket设置为禁止发送和接受数据  
                if (socket.Connected) socket.Shutdown(SocketShutdown.Both);
                //关闭Socket
                socket.Close();
            }
            socket = null;
            socket_connected = false;
        }

        /// <summary>
        /// 发送数据给服务器
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool SendMessage(string str)
        {
            // Trims the text, encodes it as ASCII so any character outside ASCII becomes '?', and
            // appends a 0x00 byte. For example, the 11-character {"evt":"X"} goes out as 12 bytes.
            string comm = str.Trim();
            byte[] DataToSend = Encoding.ASCII.GetBytes(comm);
            Array.Resize(ref DataToSend, DataToSend.Length + 1);
            DataToSend[DataToSend.Length - 1] = 0x00; // Add inner string end tag

            // A send is started only on a connected socket. True means BeginSend was queued, not
            // that the data was delivered.
            if (socket != null && socket.Connected)
            {
                try
                {
                    send_packet_cnt++;
                    LogUtils.LogInfo("Will send packet:" + send_packet_cnt);
                    socket.BeginSend(DataToSend, 0, DataToSend.Length, SocketFlags.None, new AsyncCallback(SendCallback), socket);

                    return true;

                }
                catch (Exception)
                {
                    LogUtils.LogInfo("send message error");
                    return false;
                }
            }
            else
            {

                // Without a connected socket, the method closes any socket object that is left and
                // resets the UI through ChangeButtonName, which also calls Closed on the shared
                // instance.
                if(socket != null) socket.Close();
                ChangeButtonName();
                socket_connected = false;
                LogUtils.LogInfo("socket happen error!!!");
                LogUtils.LogInfo("发送数据时发生了异常!");
                return false;
            }
        }
        /// <summary>
        /// 监听从服务器端发来的消息
        /// </summary>
        /// <param name="ar"></param>
        public async void ReceivedCallBack(IAsyncResult ar)
        {
            // AsyncState is the socket given to BeginReceive, either by ConnectServer or by the
            // read before this one.
            if (ar.AsyncState != null)
            {
                Socket remote = (Socket)ar.AsyncState;//取得从BeginReceive中传递到State参数的内容，获得远端Socket对象。
                
                if (remote != null)
                    if (remote.Connected)
                    {
                        socket_connected = true;
                        try
                        {
                            // EndReceive throws when the connection failed, for example after
                            // keep-alive probes get no answer; that exception goes to the catch
                            // below.
                            int bytesRead = remote.EndReceive(ar);//读取从远程设备传送到Socket对象中的数据，并获得数据的长度。

                            // A zero-byte read means the peer closed the connection. No new read
                            // is started, so the receive loop ends here.
                            if (bytesRead == 0)//当bytesRead是0，则表示没有读取到数据或远程主机已关闭Socket连接。
                            {
                                if (IsTureTcpServer)
                                {
                                    ChangeButtonName();
                                }
                                else
                                {
                                    // Before RTPCMD has arrived, the reset waits 5 s on this
                                    // callback thread.
                                    Thread.Sleep(5000);
                                    ChangeButtonName();
                                }

                                LogUtils.LogInfo("bytesRead == 0,断开");
                                //没有数据可读取，释放Socket对象。
                                socket_connected = false;
                                IsTureTcpServer = false;
                            }
                            else
                            {

                                #region Tcp Receive Logic
                                if (socket != null)
                                {
                                    // EndReceive above already ended this read.
                                    int rx_total_len = bytesRead;
                                    LogUtils.LogInfo("Rx Total len:" + rx_total_len);
                                    int this_proc_len = 0;
                                    // Pending text is joined with the new bytes, and everything
                                    // after the last '}' is kept for the next read. For example,
                                    // pending "" plus {"a":1}{"b" gives whole_len 7, handles
                                    // {"a":1} and keeps {"b". A next read of :2} then completes
                                    // {"b":2}. Text without any '}' is kept whole.
                                    String multi_data = rx_pending + Encoding.ASCII.GetString(recvBuffer, 0, rx_total_len);
                                    // A message split across reads waits for its end in rx_pending.
                                    int whole_len = multi_data.LastIndexOf('}') + 1;
                                    rx_pending = multi_data.Substring(whole_len);
                                    multi_data = multi_data.Substring(0, whole_len).Trim();
                                    
                                    // StringUtils.SpiltString splits the whole-message text into
                                    // pieces, and each piece is deserialized on its own.
                                    String[] multi_command = StringUtils.SpiltString(multi_data);
                                    foreach (String command in multi_command)
                                    {
                                        // Piece length plus one, added to this_proc_len for the
                                        // log only.
                                        int this_temp_len = command.Length + 1;
                                        this_proc_len += this_temp_len;
                                        LogUtils.LogInfo("Enqueue Json len:" + this_temp_len + "\tTotal len:" + this_proc_len);
                                        // A piece that is not valid JSON for MessageModel throws,
                                        // and the catch below then treats the connection as lost
                                        // and reconnects.
                                        MessageModel? message = JsonConvert.DeserializeObject<MessageModel>(command);
                                        if (message != null)
                                        {
                                            // ProcessMessageQueue takes messages from this queue
                                            // in the order they were received.
                                            Constants.messageQueue.Add(message);
                                            LogUtils.LogInfo($"接收->接收到主机的的第{++ReceivedPacketCount}包：" + message.evt);
                                        }

                                    };
                                    
                                }

                                #endregion

                                // Starts the next read on the same socket into the same buffer,
                                // after the current text has been queued.
                                remote.BeginReceive(recvBuffer, 0, recvBuffer.Length, SocketFlags.None, new AsyncCallback(ReceivedCallBack), remote);
                            }
                        }
                        catch (Exception)
                        {
                            // Any error in this read resets the UI and flags. The callback thread
                            // then sleeps a random 3000 to 10000 ms (Next excludes 10001) before
                            // starting a new connection through the login view model.
                            ChangeButtonName();
                            LogUtils.LogInfo("Disconnect Reason：keepalive");
                            
                            socket_connected = false;
                            IsTureTcpServer = false;

                            int RandomTime = new Random().Next(3000, 10001);
                            Thread.Sleep(RandomTime);
                            LogUtils.LogInfo("Random Time:" + RandomTime);
                            
                            await MainWindow.loginViewModel.StartConnectionThreadAsync();
                        }

                    }
                    else
                    {
                        // The socket was already disconnected when the read completed, so only the
                        // flags and UI are reset and no reconnect is started.
                        IsTureTcpServer = false;
                       
                        socket_connected = false;

                        LogUtils.LogInfo("Disconnect Reason：Active disconnection");
                        ChangeButtonName();
                    }
            }
            else
            {
                LogUtils.LogInfo("ar.AsyncState is null");
            }
        }

        /// <summary>
        /// Stops both playback channels, clears the call flags in ekt_decode, and then runs the UI
        /// reset on the dispatcher thread, waiting for it to finish. The background and icons are
        /// reset, the status shows Not Connected, the connection controls are enabled and the
        /// shared socket is closed. A UI exception, such as a named element that is not found, is
        /// logged and not rethrown.
        /// </summary>
        public static void ChangeButtonName()
        {
            GalbevexMedia.StopPlayFileA();
            ekt_decode.ClearLedStateInCommand();
            ekt_decode.ringing_flag = false;
            ekt_decode.moh_flag = false;
            ekt_decode.ext_ring_flag = false;
            GalbevexMedia.StopPlayFileA();
            GalbevexMedia.StopPlayFileB();
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ImageBrush imgBackGround = (ImageBrush)Application.Current.MainWindow.FindName("backgroundImage");

                    imgBackGround.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/DefaultUI/BackGround/bg.png", UriKind.RelativeOrAbsolute));

                    //录音
                    var Record_btn = (ButtonEx)Application.Current.MainWindow.FindName("Btn_Record_Light");
                    Record_btn.Icon = new BitmapImage(new Uri("/Resources/DefaultUI/Background/MuteAndRecordLight.png", UriKind.RelativeOrAbsolute));
                    

                    //静音
                    var Mute_btn = (ButtonEx)Application.Current.MainWindow.FindName("Btn_Mute_Light");
                    Mute_btn.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/DefaultUI/Background/MuteAndRecordLight.png"));


                    if (MainWindow.window != null)
                    {
                        MainWindow.window.Connect_Status.Text = "Not Connected";
                        MainWindow.window.Connect_Status.Foreground = Brushes.Red;
                        MainWindow.window.btn_DisConnect.IsEnabled = true;
                        MainWindow.window.btn_Connect.IsEnabled = true;
                        MainWindow.window.ip_Content.IsEnabled = true;
                        MainWindow.window.port_Content.IsEnabled = true;

                    }
                    

                    // Closed works on the static socket, so after this it is null for every
                    // caller.
                    if (socketUtils != null)
                    {
                        socketUtils.Closed();
                        socket_connected = false;
                    }

                });
            
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("UI 更新发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Payload is link_id's four bytes in BitConverter order followed by the key byte, five
        /// bytes in all, and ekt_decode.encode_data turns it into a string. On little-endian
        /// hardware, link_id 0x12345678 with key 0x05 gives 78 56 34 12 05.
        /// </summary>
        public static String send_key_event(byte key_data)
        {
            byte[] send_data = BitConverter.GetBytes(link_id);
            int data_len = send_data.Length;
            Array.Resize(ref send_data, data_len + 1);
            send_data[data_len] = key_data;

            return ekt_decode.encode_data(send_data, data_len + 1);
        }

        /// <summary>
        /// Same four-byte link_id prefix, followed by the first len bytes of extra_data. A len
        /// larger than extra_data throws IndexOutOfRangeException.
        /// </summary>
        public static String encode_info_data(int len, byte[] extra_data)
        {
            byte[] send_data = BitConverter.GetBytes(link_id);
            int data_len = send_data.Length;
            Array.Resize(ref send_data, data_len + len);
            for (int i = 0; i < len; i++) send_data[data_len + i] = extra_data[i];

            return ekt_decode.encode_data(send_data, data_len + len);
        }
        /// <summary>
        /// Only a null socket counts as no connection: the status shows Timeout and a toast is
        /// shown. Otherwise the encoded data becomes MessageModel.info, the event name becomes evt,
        /// and the JSON is sent. True means a socket object existed; SendMessage's own result is
        /// not passed on.
        /// </summary>
        public static bool SendEvtInfoMessage(String event_str, int data_len, byte[] extra_data)
        {
            if (socket == null)
            {
                socket_connected = false;
                if (MainWindow.window != null)
                {
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MainWindow.window.Connect_Status.Text = "Timeout";
                        MainWindow.window.Connect_Status.Foreground = Brushes.Red;
                    });
                }
                StringUtils.ToastShow(Application.Current.FindResource("Not_Server_Connect") as String);//无服务器连接

                return false;
            }
            else
            {
                String data_combine = encode_info_data(data_len, extra_data);
                MessageModel message = new MessageModel();
                message.evt = event_str;
                message.info = data_combine;

                string json = JsonConvert.SerializeObject(message);

                SendMessage(json);
                LogUtils.LogInfo("Client say:\n" + json + "\n");
                return true;
            }
        }

        /// <summary>
        /// Message Queue 处理
        /// </summary>

        public static void ProcessMessageQueue()
        {
            // Main message Queue Receive Handler
            int cnt = 0;
            // The loop never returns and Take waits for the next message, so this must run on its
            // own thread. An exception in one message is logged and the loop goes on with the
            // next.
            while (true)
            {
                
                try
                {
                    MessageModel msgbuff = Constants.messageQueue.Take();
                    // Messages without an evt or info are skipped.
                    if (msgbuff != null && msgbuff.evt != null && msgbuff.info != null)
                    {
                        String msg = "-->Server say:\n" +
                            "[" + msgbuff.evt.Trim() + "]\t\t[" + msgbuff.info.Trim() + "]\n";

                        LogUtils.LogInfo(msg);

                        LogUtils.LogInfo($"处理->处理主机的的第{++cnt}包：" + msgbuff.evt);

                        #region Protocol Decode
                        byte[]? privatedecode = null;
                        // LINKID starts login: the server's ID is read, a random part is added,
                        // and DEVID and a second packet are sent back.
                        if (msgbuff.evt == "LINKID")
                        {
                            stopwatch.Start();
                            int decode_len = ekt_decode.decode_string(msgbuff.info, ref privatedecode);
                            LogUtils.LogInfo("收到LINKID,长度为" + decode_len);
                            // Replies shorter than two decoded bytes are skipped through continue.
                            if (decode_len < 2) continue;
                            if (privatedecode != null)
                            {
                                // Only a reply whose second byte is 0x04 is handled; bytes 2 to 5
                                // then hold the ID, low byte first.
                                if (privatedecode[1] == 0x04)
                                {
                                    String lk_msg = "\tdecode len:" + decode_len + " DATA>";
                                    for (int i = 0; i < decode_len; i++) lk_msg += privatedecode[i].ToString("X2");

                                    // Assembles the ID low byte first; for example, bytes 78 56 34
                                    // 12 give 0x12345678.
                                    link_id = privatedecode[2] | (privatedecode[3] << 8) | (privatedecode[4] << 16) | (privatedecode[5] << 24);
                                    real_link_id = link_id & 0x7F0FFF00;
                                    lk_msg = "Server Assign ID :" + link_id.ToString("X8") + " Effactive:" + real_link_id.ToString("X8");
                                    Random r = new Random();
                                    int random_key = r.Next(0, 4095);
                                    lk_msg += " Random Key :" + random_key.ToString("X3");
                                    // random_key is in 0 to 4094. Its top nibble moves to bits 20
                                    // to 23 and its low byte stays in bits 0 to 7, the two fields
                                    // the mask 0x7F0FFF00 cleared. For example, 0xABC becomes
                                    // 0xA000BC.
                                    random_key = ((random_key & 0xF00) << 12) | (random_key & 0xFF);
                                    // For example, real_link_id 0x12034500 with 0xA000BC gives
                                    // link_id 0x12A345BC.
                                    link_id = real_link_id | random_key;
                                    lk_msg += " New communication ID :" + link_id.ToString("X8");
                                    LogUtils.LogInfo(lk_msg);

                                    //发送 DEVID 给服务器,登录操作第二步

                                    Program.PrintMacInfo();//更新mac地址列表
                                    LogUtils.LogInfo("送出的mac为：" + String.Join(" ", Program.mac_list.Select(b => b.ToString("X2"))));
                                    // MAC bytes are capped at 30. The DEVID payload is the first
                                    // four bytes of Constants.VERSION followed by those MAC bytes,
                                    // so VERSION needs at least four bytes.
                                    int mac_len = Program.mac_len > 30 ? 30 : Program.mac_len;
                                    byte[] mac_land_data = new byte[4 + mac_len];
                                    Array.Copy(Constants.VERSION, mac_land_data, 4);
                                    for (int ii = 0; ii < mac_len; ii++) mac_land_data[4 + ii] = Program.mac_list[ii];
                                    // Logs whether a socket object existed when DEVID was sent.
                                    LogUtils.LogInfo(SendEvtInfoMessage("DEVID", mac_len + 4, mac_land_data)?"socket normal":"socket is null");
                                    LogUtils.LogInfo("发送DEVID报文,发送的mac长度为" + mac_len);

                                    // Waits 50 ms after DEVID before sending the second packet.
                                    Thread.Sleep(50);
                                    SendInfoToServer.Send_Rese_equip_code();//再发送一个包
                                }
                            }
                        }
                        else if (msgbuff.evt == "FAILREASON")//登录失败verify error
                        {
                            // Decoded bytes from index 2 on are read as one character each to
                            // build the failure text.
                            String msg2 = "";
                            int decode_len2 = ekt_decode.decode_string(msgbuff.info, ref privatedecode);
                            if (privatedecode != null)
                            {
                                for (int ii = 2; ii < decode_len2; ii++)
                                {
                                    msg2 += (char)privatedecode[ii];
                                }

                                // The dialog is built on a pool task so the queue loop does not
                                // wait for the UI. The dispatcher call inside waits only on that
                                // task.
                                Task.Run(() =>
                                {
         

                                    string result;

                                    if (PC8824.Properties.Settings.Default.Language == "English")
                                    {
                                        result = msg2;
                                    }
                                    else
                                    {
                                        // When the language is not English, the text is mapped by
                                        // its prefix to a localized resource; text that no prefix
                                        // matches shows "error".
                                        result = msg2 switch
                                        {
                                            string s when s.StartsWith("No match") => Application.Current.FindResource("Fail_NoMacMatch") as string,
                                            string s when s.StartsWith("The ekt has") => Application.Current.FindResource("Fail_Auth_Insufficient") as string,
                                            string s when s.StartsWith("Need more") => Application.Current.FindResource("Fail_Auth_Overdue") as string,
                                            _ => "error",
                                        };
                                    }

                                    LogUtils.LogInfo("收到FAILREASON,信息为" + msg2);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        AlertMessageBox alertMessageBox = new AlertMessageBox();
                                        alertMessageBox.ShowCustomMessageBox(result);
                                    });

                                    return Task.CompletedTask;
                                });


                            }
                        }
                        // This starts a new if-chain, but evt can equal only one of the names, so
                        // at most one branch runs per message.
                        if (msgbuff.evt == "EKTCMD")
                        {
                            LogUtils.LogInfo("收到EKTCMD报文");
                            int decode_len = ekt_decode.decode_string(msgbuff.info, ref privatedecode);
                            // Commands shorter than two decoded bytes are ignored.
                            if (decode_len >= 2) ekt_decode.exec_cmd(decode_len, privatedecode);
                        }
                        else if (msgbuff.evt == "TSICMD")
                        {
                            LogUtils.LogInfo("收到TSICMD报文");
                            int decode_len = ekt_decode.decode_string(msgbuff.info, ref privatedecode);
                            
                            if (privatedecode != null)
                            {
                                if (decode_len >= 4)
                                {
                                    // Tone ID is two bytes, low byte first; for example, 0x34 then
                                    // 0x12 gives 0x1234.
                                    int tone_id = privatedecode[2] | (privatedecode[3] << 8);
                                    ekt_decode.tsi_local_play(tone_id);
                                }
                            }
                            else
                            {
                                StringUtils.ToastShow("無效的呼叫提示指定", "錯誤");
                            }
                            
                        }
                        else if (msgbuff.evt == "RTPCMD")
                        {
                            // RTPCMD sets IsTureTcpServer, which makes a later zero-byte read
                            // reset the UI without the 5 s wait.
                            stopwatch.Stop();
                            TimeSpan elapsedTime = stopwatch.Elapsed;
                            LogUtils.LogInfo("程序执行时间: " + elapsedTime.ToString());
                            IsTureTcpServer = true;
                            LogUtils.LogInfo("收到RTPCMD,flag置为ture");
                            int decode_len = ekt_decode.decode_string(msgbuff.info, ref privatedecode);
                            if (privatedecode != null)
                                ekt_decode.rtp_proc(decode_len, privatedecode);
                        }
                        else if (msgbuff.evt == "LICENSE_EXPIRE_INFO")
                        {
                            // License text is built from decoded bytes starting at index 2, one
                            // character per byte.
                            String LicenseData = "";
                            int decode_len = ekt_decode.decode_string(msgbuff.info, ref privatedecode);

                            if (privatedecode != null)
                            {
                                for (int ii = 2; ii < decode_len; ii++)
                                {
                                    LicenseData += (char)privatedecode[ii];
                                }
                            }

                            
                            //获取locallicenseInfo配置表时间信息
                            if (PC8824.Properties.Settings.Default.LicenseInfo == "")
                            {
                                // The first license text received is stored with License_IsChange
                                // false, saved, and the notify window is shown.
                                PC8824.Properties.Settings.Default.LicenseInfo = LicenseData;
                                PC8824.Properties.Settings.Default.License_IsChange = false;
                                PC8824.Properties.Settings.Default.Save();
                                LogUtils.LogInfo("(SocketUtils) And LicenseInfo is null");
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // 初始化并显示
                                LicenceNotifyWindow licenceNotifyWindow = new LicenceNotifyWindow();
                                
                                licenceNotifyWindow.Show();
                                });
                            }
                            else
                            {

                                // Text equal to the stored value does nothing. Different text is
                                // stored with License_IsChange true and saved before the window
                                // opens.
                                if (LicenseData.Equals(PC8824.Properties.Settings.Default.LicenseInfo))
                                {
                                    LogUtils.LogInfo("License Nothing has changed(do nothing)");
                                }
                                else
                                {
                                    PC8824.Properties.Settings.Default.LicenseInfo = LicenseData;
                                    PC8824.Properties.Settings.Default.License_IsChange = true;
                                    PC8824.Properties.Settings.Default.Save();
                                    LogUtils.LogInfo("License has changed(License Notify)");
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // 初始化并显示
                                    
                                    LicenceNotifyWindow licenceNotifyWindow = new LicenceNotifyWindow();

                                        licenceNotifyWindow.Show();
                                    });
                                }
                            }
                        }
                        else if (msgbuff.evt == "VERSION")
                        {
                            LogUtils.LogInfo("收到VERSION报文");
                            int decode_len = ekt_decode.decode_string(msgbuff.info, ref privatedecode);

                            // Layout: bytes 2 to 7 are the MAC, byte 8 is the length of the local
                            // number, and the number follows. The remaining bytes are the version
                            // text, cut at the first NUL. The guard makes sure the length byte
                            // fits inside decode_len. For example, decode_len 15 with length byte
                            // 3 puts the number at 9 to 11 and the version at 12 to 14.
                            if (privatedecode != null && decode_len >= 2 + 6 + 1 && decode_len <= privatedecode.Length
                                && privatedecode[8] <= decode_len - 2 - 6 - 1)
                            {
                                allow_mac = "";
                                for (int ii = 0; ii < 6; ii++)
                                {
                                    // Each byte becomes two hex digits, and colons go between the
                                    // six pairs, 17 characters in all.
                                    allow_mac += privatedecode[2 + ii].ToString("X2");
                                    if (ii < 5) allow_mac += ":";
                                }
                                var local_len = privatedecode[8];
                                ext_localNumber = "";
                                for (int ii = 0; ii < local_len; ii++)
                                {
                                    ext_localNumber += (char)privatedecode[2 + 6 + 1 + ii];
                                }
                                var ccb_ver_len = decode_len - 2 - 6 - 1 - local_len;
                                ccb_verison = "";
                                for (int ii = 0; ii < ccb_ver_len; ii++)
                                {
                                    ccb_verison += (char)privatedecode[2 + 6 + 1 + ii + local_len];
                                }
                                if (ccb_verison.IndexOf('\0') >= 0) ccb_verison = ccb_verison.Substring(0, ccb_verison.IndexOf('\0'));

                                LogUtils.LogInfo("AuthMac：" + allow_mac + "ext_number:" + ext_localNumber + "ccb_version:" + ccb_verison);
                            }
                            else
                            {
                                // A VERSION reply that fails the length checks is logged with its
                                // raw event and info.
                                LogUtils.LogError($"非預期回覆：\n\t事件：[{msgbuff.evt}]\n\t內容：[{msgbuff.info}]");

                            }
                    
                }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged, and the loop then waits for the next message.
                    LogUtils.LogError("SocketUtils:There is a problem with private protocol parsing");
                    LogUtils.LogError("发生异常：" + ex.Message);
                }

            }
        }
    }

}
