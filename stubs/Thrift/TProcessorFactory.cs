// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using Thrift.Server;
using Thrift.Transport;

namespace Thrift
{
    /// <summary>
    /// Hands the server a processor for each accepted connection.
    /// </summary>
    public interface TProcessorFactory
    {
        TProcessor GetProcessor(TTransport trans, TServer server = null);
    }
}
