// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// The Thrift binary protocol, strict form: integers big-endian; a message starts with the
    /// version 0x80010000 OR'ed with the message type, then the name and the sequence id; a field
    /// is its type byte and i16 id, a struct ends with a Stop byte; a list is its element type byte
    /// and i32 count; strings are an i32 byte count and UTF-8 bytes.
    /// </summary>
    public class TBinaryProtocol : TProtocol
    {
        private const uint Version1 = 0x80010000;
        private const uint VersionMask = 0xffff0000;

        private readonly byte[] buffer = new byte[8];

        public TBinaryProtocol(TTransport trans)
            : base(trans)
        {
        }

        public class Factory : TProtocolFactory
        {
            public TProtocol GetProtocol(TTransport trans)
            {
                return new TBinaryProtocol(trans);
            }
        }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteI32((int)(Version1 | (uint)message.Type));
            WriteString(message.Name);
            WriteI32(message.SeqID);
        }

        public override void WriteFieldBegin(TField field)
        {
            WriteByte((byte)field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldStop()
        {
            WriteByte((byte)TType.Stop);
        }

        public override void WriteListBegin(TList list)
        {
            WriteByte((byte)list.ElementType);
            WriteI32(list.Count);
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (byte)1 : (byte)0);
        }

        public override void WriteI32(int i32)
        {
            WriteBigEndian(i32, 4);
        }

        public override void WriteString(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            WriteI32(bytes.Length);
            Transport.Write(bytes, 0, bytes.Length);
        }

        private void WriteByte(byte b)
        {
            buffer[0] = b;
            Transport.Write(buffer, 0, 1);
        }

        private void WriteI16(short i16)
        {
            WriteBigEndian(i16, 2);
        }

        private void WriteBigEndian(long value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                buffer[i] = (byte)value;
                value >>= 8;
            }
            Transport.Write(buffer, 0, size);
        }

        public override TMessage ReadMessageBegin()
        {
            int header = ReadI32();
            // Unlike Thrift's TBinaryProtocol, whose one-argument constructor reads non-strict and
            // so also accepts an old-style message header that begins with the name's byte length,
            // this stub always requires the version word and throws BAD_VERSION for any header
            // without it.
            if (((uint)header & VersionMask) != Version1)
            {
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Bad version in ReadMessageBegin: " + header.ToString("x8"));
            }
            string name = ReadString();
            return new TMessage(name, (TMessageType)(header & 0xff), ReadI32());
        }

        public override TField ReadFieldBegin()
        {
            TType type = (TType)ReadByte();
            short id = type == TType.Stop ? (short)0 : ReadI16();
            return new TField(null, type, id);
        }

        public override TList ReadListBegin()
        {
            TType type = (TType)ReadByte();
            return new TList(type, ReadSize());
        }

        public override TSet ReadSetBegin()
        {
            TType type = (TType)ReadByte();
            return new TSet(type, ReadSize());
        }

        public override TMap ReadMapBegin()
        {
            TType keyType = (TType)ReadByte();
            TType valueType = (TType)ReadByte();
            return new TMap(keyType, valueType, ReadSize());
        }

        public override bool ReadBool()
        {
            return ReadByte() == 1;
        }

        public override sbyte ReadByte()
        {
            return (sbyte)ReadBigEndian(1);
        }

        public override short ReadI16()
        {
            return (short)ReadBigEndian(2);
        }

        public override int ReadI32()
        {
            return (int)ReadBigEndian(4);
        }

        public override long ReadI64()
        {
            return ReadBigEndian(8);
        }

        public override double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadI64());
        }

        public override string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBinary());
        }

        public override byte[] ReadBinary()
        {
            byte[] bytes = new byte[ReadSize()];
            Transport.ReadAll(bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Reads an i32 length or count, which must not be negative.
        /// </summary>
        private int ReadSize()
        {
            int size = ReadI32();
            if (size < 0)
            {
                throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Negative size: " + size);
            }
            return size;
        }

        private long ReadBigEndian(int size)
        {
            Transport.ReadAll(buffer, 0, size);
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | buffer[i];
            }
            return value;
        }
    }
}
