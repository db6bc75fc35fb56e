// A stand-in for the office PBX that lets PC8824 log in and be refused.
//
// It speaks the program's side of the protocol (see src/Utils/SocketUtils.cs and src/ekt_decode.cs)
// and checks nothing else: it takes the login string, hands out a link id (LINKID), logs the
// version and MACs of DEVID and answers every DEVID with FAILREASON "No match MAC address", since
// a stand-in for the licence check always refuses. It never sends RTPCMD or EKTCMD, so the program
// never gets past its login. Other messages are logged and ignored. It also answers the program's
// LAN discovery datagram (src/Utils/PNPUtils.cs) with the address and port of its TCP listener.
//
// Run: dotnet run --project stubs/pbx -- [address] [port]    (default 127.0.0.1 8824)

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PC8824.Model;
using PC8824.Utils;

namespace PC8824.Stubs.Pbx
{
    public class Program
    {
        private const string RefusalText = "No match MAC address";

        private static int connectionCount = 0;

        public static int Main(string[] args)
        {
            IPAddress address = IPAddress.Loopback;
            int port = 8824;
            if ((args.Length > 0 && !IPAddress.TryParse(args[0], out address))
                || (args.Length > 1 && (!int.TryParse(args[1], out port) || port < 1 || port > 65535)))
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/pbx -- [address] [port]   (default 127.0.0.1 8824)");
                return 2;
            }

            TcpListener listener = new TcpListener(address, port);
            listener.Start();
            Log("PBX stand-in listening on TCP " + address + ":" + port);

            Task.Run(() => AnswerDiscovery(address, port));

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                int number = Interlocked.Increment(ref connectionCount);
                Task.Run(() => Serve(client, number));
            }
        }

        /// <summary>
        /// Serves one client: every message is a string ended by one zero byte.
        /// </summary>
        private static void Serve(TcpClient client, int number)
        {
            string name = "#" + number + " " + client.Client.RemoteEndPoint;
            // The effective bits of a link id are 0x7F0FFF00; the program puts its own random key in the rest.
            int linkId = 0x01000000 | ((number & 0xFFF) << 8);
            int sendIndex = 0;
            bool loggedIn = false;
            Log(name + " connected");
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    List<byte> pending = new List<byte>();
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            if (buffer[i] != 0)
                            {
                                pending.Add(buffer[i]);
                                continue;
                            }
                            string text = Encoding.ASCII.GetString(pending.ToArray());
                            pending.Clear();
                            if (!loggedIn)
                            {
                                loggedIn = true;
                                Log(name + " login string \"" + text.Replace("\u001B", "<ESC>") + "\"");
                                Send(stream, "LINKID", ref sendIndex, BitConverter.GetBytes(linkId));
                                Log(name + " sent LINKID, link id " + linkId.ToString("X8"));
                            }
                            else
                            {
                                Handle(stream, name, text, ref sendIndex);
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                // The client went away; nothing to tidy up.
            }
            catch (SocketException)
            {
            }
            Log(name + " closed");
        }

        private static void Handle(NetworkStream stream, string name, string text, ref int sendIndex)
        {
            MessageModel message = null;
            try
            {
                message = JsonConvert.DeserializeObject<MessageModel>(text);
            }
            catch (JsonException)
            {
            }
            byte[] payload = message == null ? null : Decode(message.info);
            if (message == null || message.evt == null || payload == null)
            {
                Log(name + " ignored unreadable message \"" + text + "\"");
                return;
            }

            if (message.evt == "DEVID" && payload.Length >= 8)
            {
                int linkId = BitConverter.ToInt32(payload, 0);
                string version = string.Join(".", payload.Skip(4).Take(4));
                List<string> macs = new List<string>();
                for (int i = 8; i < payload.Length; i += 6)
                {
                    macs.Add(string.Join("-", payload.Skip(i).Take(6).Select(b => b.ToString("X2"))));
                }
                Log(name + " DEVID link id " + linkId.ToString("X8") + ", version " + version
                    + ", MACs " + (macs.Count == 0 ? "(none)" : string.Join(" ", macs)));
                Send(stream, "FAILREASON", ref sendIndex, Encoding.ASCII.GetBytes(RefusalText));
                Log(name + " sent FAILREASON \"" + RefusalText + "\"");
            }
            else
            {
                Log(name + " " + message.evt + " " + ToHex(payload) + " (ignored)");
            }
        }

        /// <summary>
        /// Sends {"evt":..,"info":..} and a zero byte; info is coded as ekt_decode.encode_data codes it.
        /// </summary>
        private static void Send(NetworkStream stream, string evt, ref int index, byte[] payload)
        {
            StringBuilder info = new StringBuilder();
            info.Append(index.ToString("X2")).Append(payload.Length.ToString("X2"));
            foreach (byte value in payload)
            {
                byte code = Constants.encode[index & 7, value];
                if ((index & 8) != 0)
                {
                    code = (byte)(code ^ 0x5A);
                }
                info.Append(code.ToString("X2"));
            }
            index = (index + 1) & 0xFF;

            MessageModel message = new MessageModel { evt = evt, info = info.ToString() };
            byte[] data = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(message) + "\0");
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Undoes the coding as ekt_decode.decode_string does and returns the payload, or null.
        /// </summary>
        private static byte[] Decode(string info)
        {
            if (info == null || info.Length < 4 || info.Length % 2 != 0)
            {
                return null;
            }
            byte[] bytes;
            try
            {
                bytes = Convert.FromHexString(info);
            }
            catch (FormatException)
            {
                return null;
            }
            int index = bytes[0];
            byte[] payload = new byte[bytes.Length - 2];
            for (int i = 0; i < payload.Length; i++)
            {
                byte value = bytes[i + 2];
                if ((index & 8) != 0)
                {
                    value ^= 0x5A;
                }
                payload[i] = Constants.decode[index & 7, value];
            }
            return payload;
        }

        /// <summary>
        /// Answers the discovery datagram with "address:port" of the TCP listener.
        /// </summary>
        private static void AnswerDiscovery(IPAddress address, int port)
        {
            try
            {
                using (UdpClient udp = new UdpClient())
                {
                    udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    udp.Client.Bind(new IPEndPoint(IPAddress.Any, Constants.PNP_PORT));
                    Log("PBX stand-in answering discovery on UDP port " + Constants.PNP_PORT);
                    while (true)
                    {
                        IPEndPoint sender = null;
                        string text = Encoding.ASCII.GetString(udp.Receive(ref sender));
                        if (text != Constants.PNP_MESSAGE)
                        {
                            Log("discovery: ignored \"" + text + "\" from " + sender);
                            continue;
                        }
                        string reply = ReplyAddress(address, sender) + ":" + port;
                        byte[] data = Encoding.ASCII.GetBytes(reply);
                        udp.Send(data, data.Length, sender);
                        Log("discovery: answered " + sender + " with " + reply);
                    }
                }
            }
            catch (SocketException ex)
            {
                Log("discovery off: " + ex.Message);
            }
        }

        /// <summary>
        /// The listener's address, or when it listens on any address, the local one that reaches the sender.
        /// </summary>
        private static IPAddress ReplyAddress(IPAddress address, IPEndPoint sender)
        {
            if (!address.Equals(IPAddress.Any))
            {
                return address;
            }
            using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Connecting a UDP socket sends nothing; it only picks the route.
                probe.Connect(sender);
                return ((IPEndPoint)probe.LocalEndPoint).Address;
            }
        }

        private static string ToHex(byte[] bytes)
        {
            return bytes.Length == 0 ? "(empty)" : Convert.ToHexString(bytes);
        }

        private static void Log(string line)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }
    }
}
