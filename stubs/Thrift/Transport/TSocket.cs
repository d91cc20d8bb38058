// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using System.IO;
using System.Net.Sockets;

namespace Thrift.Transport
{
    /// <summary>
    /// A TCP connection: made by Open to host:port on the client side, or handed over already
    /// connected by TServerSocket.Accept. Writes are buffered until Flush.
    /// </summary>
    public class TSocket : TTransport
    {
        private readonly string host;
        private readonly int port;
        private readonly int timeout;
        private TcpClient client;
        private Stream input;
        private Stream output;

        public TSocket(string host, int port)
            : this(host, port, 0)
        {
        }

        /// <summary>
        /// timeout: milliseconds for each send and receive, 0 for none.
        /// </summary>
        public TSocket(string host, int port, int timeout)
        {
            this.host = host;
            this.port = port;
            this.timeout = timeout;
        }

        public TSocket(TcpClient client)
        {
            SetClient(client);
        }

        public override bool IsOpen
        {
            get { return client != null && client.Connected; }
        }

        public override void Open()
        {
            TcpClient tcp = new TcpClient();
            tcp.ReceiveTimeout = timeout;
            tcp.SendTimeout = timeout;
            tcp.Connect(host, port);
            SetClient(tcp);
        }

        private void SetClient(TcpClient tcp)
        {
            client = tcp;
            NetworkStream stream = tcp.GetStream();
            input = new BufferedStream(stream);
            output = new BufferedStream(stream);
        }

        public override void Close()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return IfOpen(input).Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            IfOpen(output).Write(buf, off, len);
        }

        public override void Flush()
        {
            IfOpen(output).Flush();
        }

        /// <summary>
        /// The given stream of the connection, or NotOpen when there is no connection.
        /// </summary>
        private Stream IfOpen(Stream stream)
        {
            if (client == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Socket is not open");
            }
            return stream;
        }
    }
}
