using System.Collections.Concurrent;
using System.Collections.Generic;
using PC8824.Model;

namespace PC8824.Utils
{
    /// <summary>
    /// Shared switches and tables. It holds no WPF type, so the PBX stand-in links this file too.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The debug switch: it shows the test controls of the help page and hides the pop-ups.
        /// </summary>
        public static bool IsDebug = false;

        /// <summary>
        /// Answers calls by itself while debugging; the auto-dial test turns it off.
        /// </summary>
        public static bool IsAutoRespose = true;

        /// <summary>
        /// This PC's MAC addresses, XX-XX-XX-XX-XX-XX, the recommended one first.
        /// </summary>
        public static List<string> AuthMacAddress = new List<string>();

        /// <summary>
        /// The page of key labels shown, 1 to 4.
        /// </summary>
        public static int CurrentFeatureKeyIndex = 1;

        /// <summary>
        /// Messages from the PBX: the socket adds them, the decode thread takes them.
        /// </summary>
        public static BlockingCollection<MessageModel> messageQueue = new BlockingCollection<MessageModel>();

        /// <summary>
        /// The program's version, sent first in DEVID. This build's own value, shared with the PBX
        /// stand-in: the PBX's own is not known here.
        /// </summary>
        public static byte[] VERSION = { 1, 0, 0, 0 };

        /// <summary>
        /// The UDP port and datagram with which PNPUtils looks for the PBX on the LAN. This build's
        /// own values, shared with the PBX stand-in: the PBX's own are not known here.
        /// </summary>
        public const int PNP_PORT = 8824;
        public const string PNP_MESSAGE = "PC8824_PNP";

        /// <summary>
        /// The substitution tables of the protocol, one for each key index 0 to 7:
        /// decode[k, encode[k, v]] == v. This build's own tables, shared with the PBX stand-in: the
        /// PBX's own are not known here, so a real PBX needs its tables in this file.
        /// </summary>
        public static byte[,] encode = new byte[8, 256];
        public static byte[,] decode = new byte[8, 256];

        /// <summary>
        /// Ring cadence steps in ms, [ring_cad_sel, ring_scheme_sel, ringing_step]: even steps ring,
        /// odd steps are silent. Steps 4 and 5 are used by cadence 2, scheme 6 only. This build's own
        /// cadences: the PBX's own are not known here.
        /// </summary>
        public static int[,,] ring_scheme_type_cad =
        {
            {   // 0: CO ring
                { 1000, 2000, 1000, 2000,    0,    0 },
                {  400,  200,  400, 2000,    0,    0 },
                {  800,  400,  800, 2000,    0,    0 },
                { 1000, 3000, 1000, 3000,    0,    0 },
                {  500,  500,  500, 2500,    0,    0 },
                {  300,  200,  300, 2200,    0,    0 },
                { 1200, 1800, 1200, 1800,    0,    0 },
                { 2000, 4000, 2000, 4000,    0,    0 },
                {  250,  250,  250, 2250,    0,    0 },
                { 1500, 1500, 1500, 1500,    0,    0 }
            },
            {   // 1: ICM ring
                {  500,  500,  500, 2500,    0,    0 },
                {  300,  300,  300, 3100,    0,    0 },
                { 1000, 2000, 1000, 2000,    0,    0 },
                {  250,  150,  250, 2350,    0,    0 },
                {  600,  400,  600, 2400,    0,    0 },
                {  400,  400,  400, 2800,    0,    0 },
                {  200,  200,  200, 3400,    0,    0 },
                {  800, 1200,  800, 1200,    0,    0 },
                {  350,  150,  350, 3150,    0,    0 },
                {  700,  300,  700, 2300,    0,    0 }
            },
            {   // 2: call-back ring
                {  300,  200,  300, 3200,    0,    0 },
                {  200,  200,  200, 3400,    0,    0 },
                {  500,  300,  500, 2700,    0,    0 },
                { 1000, 1000, 1000, 3000,    0,    0 },
                {  150,  150,  150, 3550,    0,    0 },
                {  400,  200,  400, 2000,    0,    0 },
                {  250,  250,  250,  250,  200, 4000 },
                {  600,  600,  600, 2200,    0,    0 },
                {  300,  300,  300, 3100,    0,    0 },
                {  450,  250,  450, 2850,    0,    0 }
            }
        };

        static Constants()
        {
            for (int k = 0; k < 8; k++)
            {
                for (int v = 0; v < 256; v++)
                {
                    // An xor and an odd multiplier modulo 256 each map the bytes one to one.
                    byte code = (byte)(((v ^ (0x35 * k)) * (2 * k + 0x1D)) + 0x47 * k);
                    encode[k, v] = code;
                    decode[k, code] = (byte)v;
                }
            }
        }
    }
}
