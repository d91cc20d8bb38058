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
