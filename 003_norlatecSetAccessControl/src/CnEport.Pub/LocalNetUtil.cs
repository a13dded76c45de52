using System.Net;
using System.Net.NetworkInformation;

namespace CnEport.Pub.Utils
{
    public class LocalNetUtil
    {
        /// <summary>
        /// 本机是否有任一端口在监听
        /// </summary>
        public static bool IsPortUsed(params int[] ports)
        {
            foreach (IPEndPoint endPoint in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners())
            {
                if (System.Array.IndexOf(ports, endPoint.Port) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
