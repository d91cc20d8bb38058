// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Makes the protocol the server speaks on each accepted connection.
    /// </summary>
    public interface TProtocolFactory
    {
        TProtocol GetProtocol(TTransport trans);
    }
}
