// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Protocol
{
    /// <summary>
    /// Data on the wire that the protocol cannot read.
    /// </summary>
    public class TProtocolException : TException
    {
        public const int INVALID_DATA = 1;
        public const int NEGATIVE_SIZE = 2;
        public const int BAD_VERSION = 4;
        public const int DEPTH_LIMIT = 6;

        /// <summary>
        /// One of the constants above.
        /// </summary>
        public int Type { get; }

        public TProtocolException(int type, string message)
            : base(message)
        {
            Type = type;
        }
    }
}
