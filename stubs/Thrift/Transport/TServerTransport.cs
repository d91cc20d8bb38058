// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Transport
{
    /// <summary>
    /// The listening side of a server: Listen once, then Accept each connection; Close stops it.
    /// </summary>
    public abstract class TServerTransport
    {
        public abstract void Listen();

        /// <summary>
        /// Blocks until a client connects and returns its transport.
        /// </summary>
        public abstract TTransport Accept();

        public abstract void Close();
    }
}
