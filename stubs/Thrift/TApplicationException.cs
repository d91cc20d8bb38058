// Part of the replacement for the Thrift runtime (see Thrift.csproj).
using Thrift.Protocol;

namespace Thrift
{
    /// <summary>
    /// An error the server sends back in place of a reply (message type Exception): a struct with the
    /// message (field 1, string) and the error type (field 2, i32).
    /// </summary>
    public class TApplicationException : TException
    {
        /// <summary>
        /// The error types, numbered as on the wire.
        /// </summary>
        public enum ExceptionType
        {
            Unknown = 0,
            UnknownMethod = 1,
            MissingResult = 5,
            InternalError = 6
        }

        public ExceptionType Type { get; }

        public TApplicationException(ExceptionType type, string message)
            : base(message)
        {
            Type = type;
        }

        public static TApplicationException Read(TProtocol iprot)
        {
            string message = null;
            ExceptionType type = ExceptionType.Unknown;
            iprot.ReadStructBegin();
            while (true)
            {
                TField field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop)
                {
                    break;
                }
                if (field.ID == 1 && field.Type == TType.String)
                {
                    message = iprot.ReadString();
                }
                else if (field.ID == 2 && field.Type == TType.I32)
                {
                    type = (ExceptionType)iprot.ReadI32();
                }
                else
                {
                    TProtocolUtil.Skip(iprot, field.Type);
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            return new TApplicationException(type, message);
        }

        public void Write(TProtocol oprot)
        {
            oprot.WriteStructBegin(new TStruct("TApplicationException"));
            if (!string.IsNullOrEmpty(Message))
            {
                oprot.WriteFieldBegin(new TField("message", TType.String, 1));
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldBegin(new TField("type", TType.I32, 2));
            oprot.WriteI32((int)Type);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
    }
}
