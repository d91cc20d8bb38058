// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift.Server
{
    /// <summary>
    /// A server: accepts connections on its server transport and answers the calls on each with a
    /// processor from its processor factory.
    /// </summary>
    public abstract class TServer
    {
        protected readonly TProcessorFactory processorFactory;
        protected readonly TServerTransport serverTransport;
        protected readonly TTransportFactory transportFactory;
        protected readonly TProtocolFactory protocolFactory;

        protected TServer(TProcessorFactory processorFactory, TServerTransport serverTransport, TTransportFactory transportFactory, TProtocolFactory protocolFactory)
        {
            this.processorFactory = processorFactory;
            this.serverTransport = serverTransport;
            this.transportFactory = transportFactory;
            this.protocolFactory = protocolFactory;
        }

        /// <summary>
        /// Listens and serves; returns once the server is stopped.
        /// </summary>
        public abstract void Serve();

        public abstract void Stop();
    }
}
