// Part of the replacement for the Thrift runtime (see Thrift.csproj).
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
