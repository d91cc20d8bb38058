// Part of the replacement for the Thrift runtime (see Thrift.csproj).
namespace Thrift.Transport
{
    /// <summary>
    /// A byte stream to the other side. Writes may be held back until Flush.
    /// </summary>
    public abstract class TTransport
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        /// <summary>
        /// Reads up to len bytes; returns how many were read, 0 at the end of the stream.
        /// </summary>
        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        public abstract void Flush();

        /// <summary>
        /// Reads exactly len bytes, or throws EndOfFile when the other side closed first.
        /// </summary>
        public void ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int n = Read(buf, off + got, len - got);
                if (n <= 0)
                {
                    throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Cannot read, remote side has closed");
                }
                got += n;
            }
        }
    }
}
