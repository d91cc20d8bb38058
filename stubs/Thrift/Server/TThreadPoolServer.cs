// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using System;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift.Server
{
    /// <summary>
    /// Serves each accepted connection on a thread of the .NET thread pool, one call after another
    /// until the client closes the connection (also after Stop, which only ends the accepting).
    /// </summary>
    public class TThreadPoolServer : TServer
    {
        private volatile bool stop;

        public TThreadPoolServer(TProcessorFactory processorFactory, TServerTransport serverTransport, TTransportFactory transportFactory, TProtocolFactory protocolFactory)
            : base(processorFactory, serverTransport, transportFactory, protocolFactory)
        {
        }

        /// <summary>
        /// Returns when the server transport is closed (by Stop or by its owner).
        /// </summary>
        public override void Serve()
        {
            serverTransport.Listen();
            while (!stop)
            {
                TTransport client;
                try
                {
                    client = serverTransport.Accept();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Execute(client));
            }
        }

        public override void Stop()
        {
            stop = true;
            serverTransport.Close();
        }

        private void Execute(TTransport client)
        {
            try
            {
                TProcessor processor = processorFactory.GetProcessor(client, this);
                TTransport transport = transportFactory.GetTransport(client);
                TProtocol iprot = protocolFactory.GetProtocol(transport);
                TProtocol oprot = protocolFactory.GetProtocol(transport);
                while (processor.Process(iprot, oprot))
                {
                }
            }
            catch (Exception)
            {
                // The client closed the connection or sent what the protocol cannot read: the
                // connection ends here.
            }
            finally
            {
                client.Close();
            }
        }
    }
}
