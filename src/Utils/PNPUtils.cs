using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PC8824.Utils
{
    /// <summary>
    /// Finds the PBX on the LAN: a discovery datagram goes out as broadcast from each physical
    /// interface, and the PBX answers with its "ip:port".
    /// </summary>
    public class PNPUtils
    {
        public static string receivedMessage = "";

        /// <summary>
        /// Returns 0 when a datagram went out, 1 when none could be sent. A reply lands in
        /// receivedMessage within a second of the call.
        /// </summary>
        public static int SendPNPMessageToPhysicalInterfaces()
        {
            byte[] message = Encoding.ASCII.GetBytes(Constants.PNP_MESSAGE);
            int result = 1;
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up
                    || (adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet
                        && adapter.NetworkInterfaceType != NetworkInterfaceType.Wireless80211))
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    try
                    {
                        UdpClient client = new UdpClient(new IPEndPoint(address.Address, 0)) { EnableBroadcast = true };
                        client.Client.ReceiveTimeout = 1000;
                        client.Send(message, message.Length, new IPEndPoint(IPAddress.Broadcast, Constants.PNP_PORT));
                        result = 0;
                        Task.Run(() => ReceiveReply(client));
                    }
                    catch (SocketException ex)
                    {
                        LogUtils.LogInfo("PNP send from " + address.Address + " failed: " + ex.Message);
                    }
                }
            }
            return result;
        }

        private static void ReceiveReply(UdpClient client)
        {
            using (client)
            {
                try
                {
                    IPEndPoint remote = null;
                    receivedMessage = Encoding.ASCII.GetString(client.Receive(ref remote));
                    LogUtils.LogInfo("PNP reply from " + remote + ": " + receivedMessage);
                }
                catch (SocketException)
                {
                    // No PBX answered within the timeout.
                }
            }
        }
    }
}
