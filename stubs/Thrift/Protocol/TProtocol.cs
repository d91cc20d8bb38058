// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Turns messages, structs and values into bytes on a transport and back. The End methods do
    /// nothing unless a protocol needs them to.
    /// </summary>
    public abstract class TProtocol
    {
        /// <summary>
        /// How deep structs and containers may nest while being read or written.
        /// </summary>
        private const int RecursionLimit = 64;

        private int recursionDepth;

        protected TProtocol(TTransport trans)
        {
            Transport = trans;
        }

        public TTransport Transport { get; }

        public void IncrementRecursionDepth()
        {
            if (recursionDepth >= RecursionLimit)
            {
                throw new TProtocolException(TProtocolException.DEPTH_LIMIT, "Depth limit exceeded");
            }
            recursionDepth++;
        }

        public void DecrementRecursionDepth()
        {
            recursionDepth--;
        }

        public abstract void WriteMessageBegin(TMessage message);

        /// <summary>
        /// The End methods, WriteStructBegin and ReadStructBegin have empty virtual bodies here,
        /// and ReadStructBegin gives an unnamed TStruct; the Thrift runtime's TProtocol declares
        /// all of these abstract, so each protocol must write its own.
        /// </summary>
        public virtual void WriteMessageEnd()
        {
        }

        public virtual void WriteStructBegin(TStruct struc)
        {
        }

        public virtual void WriteStructEnd()
        {
        }

        public abstract void WriteFieldBegin(TField field);

        public virtual void WriteFieldEnd()
        {
        }

        public abstract void WriteFieldStop();

        public abstract void WriteListBegin(TList list);

        public virtual void WriteListEnd()
        {
        }

        public abstract void WriteBool(bool b);

        public abstract void WriteI32(int i32);

        public abstract void WriteString(string s);

        public abstract TMessage ReadMessageBegin();

        public virtual void ReadMessageEnd()
        {
        }

        public virtual TStruct ReadStructBegin()
        {
            return new TStruct();
        }

        public virtual void ReadStructEnd()
        {
        }

        public abstract TField ReadFieldBegin();

        public virtual void ReadFieldEnd()
        {
        }

        public abstract TList ReadListBegin();

        public virtual void ReadListEnd()
        {
        }

        public abstract TSet ReadSetBegin();

        public virtual void ReadSetEnd()
        {
        }

        public abstract TMap ReadMapBegin();

        public virtual void ReadMapEnd()
        {
        }

        public abstract bool ReadBool();

        public abstract sbyte ReadByte();

        public abstract short ReadI16();

        public abstract int ReadI32();

        public abstract long ReadI64();

        public abstract double ReadDouble();

        public abstract string ReadString();

        public abstract byte[] ReadBinary();
    }
}
