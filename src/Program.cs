using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using PC8824.Properties;
using PC8824.Utils;

namespace PC8824
{
    /// <summary>
    /// This PC's MAC addresses, and the bytes of them that DEVID sends.
    /// </summary>
    public class Program
    {
        public static byte[] mac_list = new byte[0];
        public static int mac_len = 0;

        /// <summary>
        /// The MACs of the physical adapters as XX-XX-XX-XX-XX-XX; adapters that are up come first,
        /// so the first one is the one to recommend.
        /// </summary>
        public static List<string> GetAllMac()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                               || adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Select(adapter => (adapter, bytes: adapter.GetPhysicalAddress().GetAddressBytes()))
                .Where(item => item.bytes.Length == 6)
                .OrderBy(item => item.adapter.OperationalStatus == OperationalStatus.Up ? 0 : 1)
                .Select(item => string.Join("-", item.bytes.Select(b => b.ToString("X2"))))
                .ToList();
        }

        /// <summary>
        /// Fills mac_list and mac_len from the MAC setting: the first five distinct addresses in
        /// auto mode, the saved address in manual mode (the first address while none is saved).
        /// </summary>
        public static void PrintMacInfo()
        {
            List<string> macs;
            if (Settings.Default.IsMacAuto)
            {
                macs = Constants.AuthMacAddress.Distinct().Take(5).ToList();
            }
            else
            {
                string saved = Settings.Default.ComboBoxSelectedItem;
                macs = new List<string> { string.IsNullOrEmpty(saved) ? Constants.AuthMacAddress.FirstOrDefault() ?? "" : saved };
            }
            mac_list = macs.SelectMany(mac => mac.Split('-', ':').Where(part => part.Length > 0).Select(part => Convert.ToByte(part, 16))).ToArray();
            mac_len = mac_list.Length;
            LogUtils.LogInfo("MAC mode " + (Settings.Default.IsMacAuto ? "auto" : "manual") + ": " + string.Join(" ", macs));
        }
    }
}
