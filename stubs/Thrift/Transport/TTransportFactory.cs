// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Transport
{
    /// <summary>
    /// Wraps each accepted connection for the server; this one hands it over as it is.
    /// </summary>
    public class TTransportFactory
    {
        public TTransport GetTransport(TTransport trans)
        {
            return trans;
        }
    }
}
