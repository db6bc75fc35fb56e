/*
 * Wraps a native audio and RTP library through StdCall P/Invoke declarations and sets up a default
 * audio state when an instance is created. The constructor reads the library version into the
 * static Dll_Version. It then calls init_RTP, starts AEC only when the saved AEC_Status setting is
 * true, starts the echo suppressor and stops denoising, in that order. init_RTP fills a
 * GALBEVEX_Param from fixed RTP values plus the current MainWindow device indexes and passes it to
 * Init_RTP_Audio with a null-terminated IP.
 */
using PC8824.Utils;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PC8824
{
    public class GalbevexMedia
    {
        /// <summary>
        /// Every import in this class names this file, so the library is loaded by file name
        /// through the normal Windows DLL search on the first native call.
        /// </summary>
        private const string DLL_PATH = "Galbevex_RTP_DLL.dll";
        // 导出函数声明
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Get_Version(byte[] Version);

        /// <summary>
        /// A byte[] argument reaches the native side as a pointer to the array's bytes, so text
        /// inputs are encoded and null-terminated by the caller, as init_RTP does for the IP.
        /// Output buffers are allocated by the caller, as the constructor does for the version.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Get_waveInDev(byte[] S1);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Get_waveOutDev(byte[] S1);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Init_Audio(int Buf_Len, int In_ID, int Out_ID, int SR);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern uint Increase_Play_Volume(int F);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern uint Decrease_Play_Volume(int F);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern uint Set_Play_Volume(int Flag, int Vol);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Init_RTP_Audio(GALBEVEX_Param P, byte[] IP);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Start_RTP_Audio_Session();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop_RTP_Audio_Session(byte[] File);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Is_RTP_Talking();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Start_PlugIn(byte[] File, int Repeat_Flag);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop_PlugIn();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern uint Enable_RTP_Record();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern uint Disable_RTP_Record(byte[] Record_File);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Set_RTP_Record_Path(byte[] Path);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Set_RTP_Record_File_Header(byte[] Header);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int PlayFileA(byte[] File, int Audio_ID, int Repeat_Flag);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int PlayFileB(byte[] File, int Audio_ID, int Repeat_Flag);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int StopPlayFileA();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int StopPlayFileB();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int CheckWavFile(byte[] File, byte[] Report, int Report_Size);

        /// <summary>
        /// With default marshaling, local_play is passed as a 4-byte Win32 BOOL, not as a single
        /// byte.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int PlayTone(int Freq1, int Freq2, int On1, int Off1, int On2, int Off2, bool local_play, int Audio_ID);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int StopPlayTone();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Start_MultiCast(byte[] MIP, int MPort, int Sample_Rate, int Audio_Out_ID, byte[] Local_IP);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop_MultiCast();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Start_DeNoise();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop_DeNoise();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Start_AEC();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop_AEC();

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Start_Echo_Suppressor(double Echo_Suppressor_Rate);      //double

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop_Echo_Suppressor();

        /// <summary>
        /// STATUS is passed by reference so the native side can fill in the caller's instance.
        /// </summary>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Get_Status(ref STATUS A);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Set_Log_Path(byte[] Path);

        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Send_Dig_2833(int Dig);
        // Function to set the log level
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.StdCall)]
        public static extern int Set_Log_Level(int LL);

        /// <summary>
        /// Static, so every new instance overwrites it with the version read during its
        /// construction; it stays empty until the first instance is built.
        /// </summary>
        public static string Dll_Version = "";

        public GalbevexMedia()
        {        

            byte[] Version = new byte[64]; // 字节数组用于 version_str

            GalbevexMedia.Get_Version(Version);//version
            // The position of the first zero byte is the text length; for a 5-character version,
            // bytes 0 to 4 hold the text and idx is 5.
            int idx = Array.IndexOf(Version, (byte)0); // 查找 null 终止符的位置
            Dll_Version = Encoding.Default.GetString(Version, 0, idx); // 转换为字符串并去除后面的空字符
           
            // Passes enable 1, so init_RTP configures the session without starting it; only 255
            // triggers Start_RTP_Audio_Session.
            init_RTP(65535, "0.0.0.0", 0, 1); // init RTP use G.711 U law

            if (Properties.Settings.Default.AEC_Status == true)
            {
                GalbevexMedia.Start_AEC();
                // Reached only when AEC_Status is true, so the message logged here is always AEC
                // Open.
                LogUtils.LogInfo(Properties.Settings.Default.AEC_Status ? "AEC Open" : "AEC Close");
            }                     
            // The echo suppressor is started with rate 1.2 whether or not AEC was started above,
            // and denoising is then explicitly stopped.
            GalbevexMedia.Start_Echo_Suppressor(1.2);
            GalbevexMedia.Stop_DeNoise();

        }

        //初始化播放媒体
        public static void init_RTP(int port, string ipaddr, byte codec, byte enable)
        {
            // The fields come from fixed values and from MainWindow.mic_interface and
            // receive_interface as they are at call time, so a later change to those indexes does
            // not alter this Param.
            var Param = new GALBEVEX_Param();
            byte[] ip = Encoding.Default.GetBytes(ipaddr + "\0");

            Param.DPort = port;
            Param.SPort = -1;
            Param.RTP_Mode = RTP_MODE.CLIENT;
            // A Time_Stamp of 160 with a Sample_Rate of 8000 corresponds to 160 samples, that is
            // 160 / 8000 = 20 ms of audio.
            Param.Time_Stamp = 160;
            Param.Audio_In_ID = MainWindow.mic_interface;
            Param.Audio_Out_ID = MainWindow.receive_interface;
            Param.Sample_Rate = 8000;
            Param.Payload_Type = (CODEC_TYPE)codec;
            Param.Max_PKL_Cnt = 300;

            GalbevexMedia.Init_RTP_Audio(Param, ip);
            // Only the value 255 starts the session; any other value leaves it initialised but not
            // started.
            if (enable == 255)
            {
                GalbevexMedia.Start_RTP_Audio_Session();
            }
        }
    }
}
