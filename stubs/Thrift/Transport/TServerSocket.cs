// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using System.Net.Sockets;

namespace Thrift.Transport
{
    /// <summary>
    /// Accepts TCP connections on the given listener.
    /// </summary>
    public class TServerSocket : TServerTransport
    {
        private readonly TcpListener listener;

        public TServerSocket(TcpListener listener)
        {
            this.listener = listener;
        }

        public override void Listen()
        {
            listener.Start();
        }

        public override TTransport Accept()
        {
            return new TSocket(listener.AcceptTcpClient());
        }

        public override void Close()
        {
            listener.Stop();
        }
    }
}
