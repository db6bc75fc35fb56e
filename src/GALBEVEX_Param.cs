using System.Runtime.InteropServices;

namespace PC8824
{
    /// <summary>
    /// The session parameters of Init_RTP_Audio, passed by value to Galbevex_RTP_DLL.dll.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GALBEVEX_Param
    {
        public int DPort;
        public int SPort;
        public RTP_MODE RTP_Mode;
        public int Time_Stamp;
        public int Audio_In_ID;
        public int Audio_Out_ID;
        public int Sample_Rate;
        public CODEC_TYPE Payload_Type;
        public int Max_PKL_Cnt;
    }
}
