/*
 * Holds fixed connection settings and looks up this machine's first IPv4 address.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace EvsaNia.Sockets
{
   public class SocketConfig
    {
        public static readonly string IPHost = "127.0.0.1";
        public const int IP_PORT = 6666;
        public const int MAX_CONNECTIONS = 10;




        /// <summary>
        /// Resolves the host's own name and returns the first IPv4 address in DNS order, skipping
        /// IPv6 entries: for [IPv6 x, IPv4 a, IPv4 b] it returns a. It returns null when there is
        /// no IPv4 address or when the lookup throws, and the exception is logged.
        /// </summary>
        public static IPAddress GetLocalIP()
        {
            try
            {
                string hostName = Dns.GetHostName();
                IPAddress[] addr = Dns.GetHostAddresses(hostName);
                IPAddress result = null;
                for (int i = 0; i < addr.Length; i++)
                {
                    if (addr[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        result = addr[i];
                        break;
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                CylanexConstants.showLog("GetLocalIP is failed. ex : " + e.Message.ToString());
            }
            return null;
        }
    }
}
