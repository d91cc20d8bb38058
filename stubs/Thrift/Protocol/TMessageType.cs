namespace Thrift.Protocol
{
    /// <summary>
    /// The kinds of message, numbered as on the wire.
    /// </summary>
    public enum TMessageType
    {
        Call = 1,
        Reply = 2,
        Exception = 3
    }
}
