// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Transport
{
    /// <summary>
    /// A transport that is not open or whose other side has gone.
    /// </summary>
    public class TTransportException : TException
    {
        /// <summary>
        /// The error types, numbered as in other Thrift runtimes.
        /// </summary>
        public enum ExceptionType
        {
            NotOpen = 1,
            EndOfFile = 4
        }

        public ExceptionType Type { get; }

        public TTransportException(ExceptionType type, string message)
            : base(message)
        {
            Type = type;
        }
    }
}
