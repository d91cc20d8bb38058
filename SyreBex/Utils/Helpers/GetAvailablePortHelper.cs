using System.Net;
using System.Net.Sockets;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 查找本机回环地址上可用的 TCP 端口（IPC 服务端口）
    /// </summary>
    public class GetAvailablePortHelper
    {
        /// <summary>
        /// The search starts at the dynamic and private ports (49152 to 65535), which no
        /// registered service claims.
        /// </summary>
        private const int BeginPort = 49152;

        /// <summary>
        /// 第一个可用端口；都被占用时返回 -1
        /// </summary>
        public static int GetFirstAvailablePort()
        {
            for (int port = BeginPort; port <= IPEndPoint.MaxPort; port++)
            {
                if (PortIsAvailable(port))
                {
                    return port;
                }
            }
            return -1;
        }

        /// <summary>
        /// Whether a listener can be opened on the port of 127.0.0.1 now. Port 0 (not chosen yet)
        /// and ports out of range are not available.
        /// </summary>
        public static bool PortIsAvailable(int port)
        {
            if (port <= IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
            {
                return false;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
