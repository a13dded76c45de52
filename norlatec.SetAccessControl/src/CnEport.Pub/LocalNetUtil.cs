/*
 * Tells whether anything on this machine accepts TCP connections on any of the given loopback
 * ports; other socket errors count as not listening.
 */
using System.Net;
using System.Net.Sockets;

namespace CnEport.Pub.Utils
{
    public class LocalNetUtil
    {
        /// <summary>
        /// 本机是否有任一端口在监听(能否连上)
        /// </summary>
        public static bool IsPortUsed(params int[] ports)
        {
            foreach (int port in ports)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        // Stops at the first port that accepts, and an empty list gives false.
                        return true;
                    }
                }
                catch (SocketException)
                {
                    //无监听
                }
            }
            return false;
        }
    }
}
