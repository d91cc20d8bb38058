// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using Thrift.Protocol;

namespace Thrift
{
    /// <summary>
    /// Handles one call: reads the request from iprot, runs it and writes the reply to oprot.
    /// Returns false when the connection should be closed.
    /// </summary>
    public interface TProcessor
    {
        bool Process(TProtocol iprot, TProtocol oprot);
    }
}
