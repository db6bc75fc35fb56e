using System.Runtime.InteropServices;

namespace PC8824
{
    /// <summary>
    /// What Get_Status reports of the running session: the receive loss figure and whether RTP
    /// is talking.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STATUS
    {
        public int Rx_Rate;
        public int RTP_Talking;
    }
}
