/*
 * Serializes the arguments and replies of the IPC calls to and from a Thrift protocol. Struct.Read
 * loops over incoming fields until the stop marker and hands each one to the subclass's ReadField,
 * skipping any it rejects. Struct.Write frames the struct and lets the subclass's WriteFields emit
 * its fields through the shared helpers. Args classes map each parameter to a field id, and Result
 * subclasses keep the returned value as field 0 and report through IsSet whether it arrived.
 * Absent fields leave properties at their defaults, so a reader sees 0, false or null for anything
 * the writer omitted.
 */
using System.Collections.Generic;
using Thrift.Protocol;

namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// The args and result structs of the IPC calls. Args fields are numbered from 1 in the order of
    /// the parameters; a result holds the returned value as field 0. Fields a reader does not know
    /// are skipped by their type, so either side can gain fields.
    /// </summary>
    public partial class IPC
    {
        /// <summary>
        /// Subclasses supply only ReadField and WriteFields; the framing, the stop marker and the
        /// skipping of unknown fields all happen here.
        /// </summary>
        public abstract class Struct : TBase
        {
            /// <summary>
            /// Each field header is checked for the stop marker and then offered to ReadField. A
            /// false return skips the value by its wire type, so the next header is read from the
            /// right position. Properties absent from the wire keep whatever value they already
            /// had.
            /// </summary>
            public void Read(TProtocol iprot)
            {
                // Raises the protocol's nesting count; the finally block lowers it again even when
                // a read throws, so a failed read does not leave the count raised for later reads
                // on the same protocol.
                iprot.IncrementRecursionDepth();
                try
                {
                    iprot.ReadStructBegin();
                    while (true)
                    {
                        TField field = iprot.ReadFieldBegin();
                        if (field.Type == TType.Stop)
                        {
                            break;
                        }
                        if (!ReadField(iprot, field))
                        {
                            // Example: a CommandMessage_args receiving field 2 typed I32 matches
                            // no case, so the value is skipped and Message stays null.
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        iprot.ReadFieldEnd();
                    }
                    iprot.ReadStructEnd();
                }
                finally
                {
                    iprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// The stop marker is written even when WriteFields writes nothing, as for Void_result,
            /// because the reader's loop only ends on it.
            /// </summary>
            public void Write(TProtocol oprot)
            {
                oprot.IncrementRecursionDepth();
                try
                {
                    oprot.WriteStructBegin(new TStruct(GetType().Name));
                    WriteFields(oprot);
                    oprot.WriteFieldStop();
                    oprot.WriteStructEnd();
                }
                finally
                {
                    oprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// Reads the field when its id and type are this struct's; false has it skipped.
            /// </summary>
            protected abstract bool ReadField(TProtocol iprot, TField field);

            /// <summary>
            /// Each subclass writes its fields in ascending id order through the helpers below,
            /// which decide which values are left out.
            /// </summary>
            protected abstract void WriteFields(TProtocol oprot);

            /// <summary>
            /// Integers are always written, so a value of 0 goes on the wire rather than being
            /// omitted.
            /// </summary>
            protected static void WriteI32(TProtocol oprot, short id, int value)
            {
                oprot.WriteFieldBegin(new TField(null, TType.I32, id));
                oprot.WriteI32(value);
                oprot.WriteFieldEnd();
            }

            /// <summary>
            /// False is sent as well; only the string and list helpers can omit a field.
            /// </summary>
            protected static void WriteBool(TProtocol oprot, short id, bool value)
            {
                oprot.WriteFieldBegin(new TField(null, TType.Bool, id));
                oprot.WriteBool(value);
                oprot.WriteFieldEnd();
            }

            /// <summary>
            /// A null string is left out, as Thrift does with unset fields.
            /// </summary>
            protected static void WriteString(TProtocol oprot, short id, string value)
            {
                if (value == null)
                {
                    return;
                }
                oprot.WriteFieldBegin(new TField(null, TType.String, id));
                oprot.WriteString(value);
                oprot.WriteFieldEnd();
            }

            /// <summary>
            /// A null list is omitted like a null string, but an empty list is still written with a
            /// count of 0, so the reader gets an empty list rather than null.
            /// </summary>
            protected static void WriteStringList(TProtocol oprot, short id, List<string> value)
            {
                if (value == null)
                {
                    return;
                }
                oprot.WriteFieldBegin(new TField(null, TType.List, id));
                oprot.WriteListBegin(new TList(TType.String, value.Count));
                foreach (string item in value)
                {
                    oprot.WriteString(item);
                }
                oprot.WriteListEnd();
                oprot.WriteFieldEnd();
            }

            /// <summary>
            /// Reads exactly as many strings as the list header announces, with the capacity preset
            /// to that count. Both callers use it only after matching the field type to List, since
            /// it reads a list header unconditionally.
            /// </summary>
            protected static List<string> ReadStringList(TProtocol iprot)
            {
                TList list = iprot.ReadListBegin();
                var value = new List<string>(list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    value.Add(iprot.ReadString());
                }
                iprot.ReadListEnd();
                return value;
            }
        }

        /// <summary>
        /// Args of TransferMessageCommand, ContextMenusCommand, GetMessageCommand,
        /// GetMessageListCommand and PushMessageCommand.
        /// </summary>
        public class CommandMessage_args : Struct
        {
            public int Command { get; set; }
            public string Message { get; set; }
            public string Sign { get; set; }

            public CommandMessage_args()
            {
            }

            public CommandMessage_args(int command, string message, string sign)
            {
                Command = command;
                Message = message;
                Sign = sign;
            }

            /// <summary>
            /// Each case checks both the id and the wire type, so a known id arriving with another
            /// type falls to default, is skipped and leaves its property unchanged.
            /// </summary>
            protected override bool ReadField(TProtocol iprot, TField field)
            {
                switch (field.ID)
                {
                    case 1 when field.Type == TType.I32:
                        Command = iprot.ReadI32();
                        return true;
                    case 2 when field.Type == TType.String:
                        Message = iprot.ReadString();
                        return true;
                    case 3 when field.Type == TType.String:
                        Sign = iprot.ReadString();
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Command always goes on the wire; Message and Sign go only when they are not null.
            /// </summary>
            protected override void WriteFields(TProtocol oprot)
            {
                WriteI32(oprot, 1, Command);
                WriteString(oprot, 2, Message);
                WriteString(oprot, 3, Sign);
            }
        }

        /// <summary>
        /// Args of TransferStatusCommand, KeepServeListener and PushStatusCommand.
        /// </summary>
        public class CommandStatus_args : Struct
        {
            public int Command { get; set; }
            public bool Status { get; set; }
            public string Sign { get; set; }

            public CommandStatus_args()
            {
            }

            public CommandStatus_args(int command, bool status, string sign)
            {
                Command = command;
                Status = status;
                Sign = sign;
            }

            /// <summary>
            /// Same id-and-type matching as CommandMessage_args, with field 2 a bool instead of a
            /// string.
            /// </summary>
            protected override bool ReadField(TProtocol iprot, TField field)
            {
                switch (field.ID)
                {
                    case 1 when field.Type == TType.I32:
                        Command = iprot.ReadI32();
                        return true;
                    case 2 when field.Type == TType.Bool:
                        Status = iprot.ReadBool();
                        return true;
                    case 3 when field.Type == TType.String:
                        Sign = iprot.ReadString();
                        return true;
                    default:
                        return false;
                }
            }

            protected override void WriteFields(TProtocol oprot)
            {
                WriteI32(oprot, 1, Command);
                WriteBool(oprot, 2, Status);
                WriteString(oprot, 3, Sign);
            }
        }

        /// <summary>
        /// Its ids start at the message: Message is field 1 and Sign is field 2, because
        /// GetFileState takes no command.
        /// </summary>
        public class GetFileState_args : Struct
        {
            public string Message { get; set; }
            public string Sign { get; set; }

            public GetFileState_args()
            {
            }

            public GetFileState_args(string message, string sign)
            {
                Message = message;
                Sign = sign;
            }

            protected override bool ReadField(TProtocol iprot, TField field)
            {
                switch (field.ID)
                {
                    case 1 when field.Type == TType.String:
                        Message = iprot.ReadString();
                        return true;
                    case 2 when field.Type == TType.String:
                        Sign = iprot.ReadString();
                        return true;
                    default:
                        return false;
                }
            }

            protected override void WriteFields(TProtocol oprot)
            {
                WriteString(oprot, 1, Message);
                WriteString(oprot, 2, Sign);
            }
        }

        /// <summary>
        /// With a null MessageList, field 2 is omitted and the reader's MessageList stays null.
        /// </summary>
        public class PushMessageListCommand_args : Struct
        {
            public int Command { get; set; }
            public List<string> MessageList { get; set; }
            public string Sign { get; set; }

            public PushMessageListCommand_args()
            {
            }

            public PushMessageListCommand_args(int command, List<string> messageList, string sign)
            {
                Command = command;
                MessageList = messageList;
                Sign = sign;
            }

            protected override bool ReadField(TProtocol iprot, TField field)
            {
                switch (field.ID)
                {
                    case 1 when field.Type == TType.I32:
                        Command = iprot.ReadI32();
                        return true;
                    case 2 when field.Type == TType.List:
                        MessageList = ReadStringList(iprot);
                        return true;
                    case 3 when field.Type == TType.String:
                        Sign = iprot.ReadString();
                        return true;
                    default:
                        return false;
                }
            }

            protected override void WriteFields(TProtocol oprot)
            {
                WriteI32(oprot, 1, Command);
                WriteStringList(oprot, 2, MessageList);
                WriteString(oprot, 3, Sign);
            }
        }

        /// <summary>
        /// A reply: IsSet tells whether it carried the returned value.
        /// </summary>
        public abstract class Result : Struct
        {
            /// <summary>
            /// The client checks this after reading a reply, and a false value becomes a
            /// MissingResult exception.
            /// </summary>
            public abstract bool IsSet { get; }
        }

        /// <summary>
        /// The reply of a void call, which carries no fields.
        /// </summary>
        public class Void_result : Result
        {
            /// <summary>
            /// Always true, because a void call has no value to miss, so its replies never cause
            /// MissingResult.
            /// </summary>
            public override bool IsSet
            {
                get { return true; }
            }

            /// <summary>
            /// Rejects every field, so anything a void reply carries is skipped.
            /// </summary>
            protected override bool ReadField(TProtocol iprot, TField field)
            {
                return false;
            }

            protected override void WriteFields(TProtocol oprot)
            {
            }
        }

        public class I32_result : Result
        {
            /// <summary>
            /// isSet is raised only through the Success setter, so it records an assignment rather
            /// than a non-zero value.
            /// </summary>
            private int success;
            private bool isSet;

            public int Success
            {
                get { return success; }
                // Assigning 0 still marks the result as set, so a returned 0 is sent and accepted.
                set { success = value; isSet = true; }
            }

            public override bool IsSet
            {
                get { return isSet; }
            }

            protected override bool ReadField(TProtocol iprot, TField field)
            {
                // A reply without field 0, or with field 0 of another type, leaves isSet false.
                if (field.ID != 0 || field.Type != TType.I32)
                {
                    return false;
                }
                Success = iprot.ReadI32();
                return true;
            }

            protected override void WriteFields(TProtocol oprot)
            {
                // An unset result writes no field 0, and the reader then finds IsSet false.
                if (isSet)
                {
                    WriteI32(oprot, 0, success);
                }
            }
        }

        /// <summary>
        /// Keeps the same bookkeeping as I32_result for a bool, so a returned false is still sent
        /// and counts as set.
        /// </summary>
        public class Bool_result : Result
        {
            private bool success;
            private bool isSet;

            public bool Success
            {
                get { return success; }
                set { success = value; isSet = true; }
            }

            public override bool IsSet
            {
                get { return isSet; }
            }

            protected override bool ReadField(TProtocol iprot, TField field)
            {
                if (field.ID != 0 || field.Type != TType.Bool)
                {
                    return false;
                }
                Success = iprot.ReadBool();
                return true;
            }

            protected override void WriteFields(TProtocol oprot)
            {
                if (isSet)
                {
                    WriteBool(oprot, 0, success);
                }
            }
        }

        public class String_result : Result
        {
            public string Success { get; set; }

            /// <summary>
            /// Here being set means non-null, unlike the numeric results, so a handler returning
            /// null writes no field 0.
            /// </summary>
            public override bool IsSet
            {
                get { return Success != null; }
            }

            protected override bool ReadField(TProtocol iprot, TField field)
            {
                if (field.ID != 0 || field.Type != TType.String)
                {
                    return false;
                }
                Success = iprot.ReadString();
                return true;
            }

            /// <summary>
            /// Example: if the GetMessageCommand handler returns null, WriteString skips field 0
            /// and the client's String_result keeps Success null. IsSet is then false, so the
            /// client throws MissingResult instead of returning null.
            /// </summary>
            protected override void WriteFields(TProtocol oprot)
            {
                WriteString(oprot, 0, Success);
            }
        }

        public class StringList_result : Result
        {
            public List<string> Success { get; set; }

            /// <summary>
            /// Follows the same null rule as String_result: a null list is sent as no field and
            /// read as missing, while an empty list counts as set.
            /// </summary>
            public override bool IsSet
            {
                get { return Success != null; }
            }

            protected override bool ReadField(TProtocol iprot, TField field)
            {
                if (field.ID != 0 || field.Type != TType.List)
                {
                    return false;
                }
                Success = ReadStringList(iprot);
                return true;
            }

            protected override void WriteFields(TProtocol oprot)
            {
                WriteStringList(oprot, 0, Success);
            }
        }
    }
}
