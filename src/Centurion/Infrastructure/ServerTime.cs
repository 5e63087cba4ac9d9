using System;
using System.Buffers.Binary;
using System.Net.Sockets;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    public class ServerTime
    {
        // CENTURION_NTP_SERVER names another time server (CI points it at this machine).
        static readonly string ntpServer = Environment.GetEnvironmentVariable("CENTURION_NTP_SERVER") ?? "pool.ntp.org";

        /// <summary>
        /// Local time from an NTP server; the local clock when the server does not answer.
        /// </summary>
        public static DateTime GetNetworkTime()
        {
            try
            {
                byte[] ntpData = new byte[48];
                // Leap indicator 0, version 3, mode 3 (client).
                ntpData[0] = 0x1B;
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.ReceiveTimeout = 3000;
                    socket.Connect(ntpServer, 123);
                    socket.Send(ntpData);
                    socket.Receive(ntpData);
                }
                // Transmit timestamp: seconds and fraction since 1900-01-01 UTC, big-endian.
                ulong seconds = BinaryPrimitives.ReadUInt32BigEndian(ntpData.AsSpan(40));
                ulong fraction = BinaryPrimitives.ReadUInt32BigEndian(ntpData.AsSpan(44));
                return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000UL).ToLocalTime();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Date part in the form of Tools.TodaysDate.
        /// </summary>
        public static string GetNetworkDate()
        {
            return GetNetworkTime().ToString("dd/MM/yyyy");
        }
    }
}
