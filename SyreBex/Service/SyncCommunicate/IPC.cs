/*
 * Defines the calls the two sides exchange and the Thrift plumbing that carries them. Client turns
 * each interface call into a Call message with its args struct, then reads the reply into a
 * matching result struct. Processor does the reverse on the serving side: it looks up the method
 * name, reads the args, invokes the handler and writes back a Reply or Exception message under the
 * same sequence id. Both classes rely on the two ends reading and writing in the same order over
 * one stream.
 */
using System;
using System.Collections.Generic;
using SyreBex.Utils.Helpers;
using Thrift;
using Thrift.Protocol;

namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// The IPC service between the client and the sync engine, both sides speaking it over Thrift
    /// on loopback: the client serves it on ShareData.MainPort (IPCServer) and calls the engine's on
    /// ShareData.SyncPort (IPCClient). Every call carries a sign, the protected IPCSignSrc, and
    /// messages travel protected as uppercase hex. The args and result structs are in IPC.Thrift.cs.
    /// </summary>
    public partial class IPC
    {
        /// <summary>
        /// 同步盘与客户端之间的调用
        /// </summary>
        public interface ISync
        {
            void TransferMessageCommand(int command, string message, string sign);

            void TransferStatusCommand(int command, bool status, string sign);

            int ContextMenusCommand(int command, string message, string sign);

            int GetFileState(string message, string sign);

            string GetMessageCommand(int command, string message, string sign);

            List<string> GetMessageListCommand(int command, string message, string sign);

            bool KeepServeListener(int command, bool status, string sign);

            bool PushMessageCommand(int command, string message, string sign);

            bool PushMessageListCommand(int command, List<string> messageList, string sign);

            bool PushStatusCommand(int command, bool status, string sign);
        }

        /// <summary>
        /// Adds no members; Client implements it, while Processor accepts any ISync handler.
        /// </summary>
        public interface Iface : ISync
        {
        }

        /// <summary>
        /// Calls the service on the other side: each call writes its args, flushes and waits for the
        /// reply on the same connection. Not safe for two threads at once.
        /// </summary>
        public class Client : Iface
        {
            /// <summary>
            /// Both fields hold the one protocol passed to the constructor, so requests and replies
            /// share its transport.
            /// </summary>
            private readonly TProtocol iprot;
            private readonly TProtocol oprot;
            /// <summary>
            /// Incremented before each send, so the first call goes out with 1; in the default
            /// unchecked context it wraps to negative values after int.MaxValue.
            /// </summary>
            private int seqid;

            public Client(TProtocol prot)
            {
                iprot = prot;
                oprot = prot;
            }

            public void TransferMessageCommand(int command, string message, string sign)
            {
                // Void calls still block until the reply arrives, and only an exception reply or a
                // transport failure reaches the caller.
                Call("TransferMessageCommand", new CommandMessage_args(command, message, sign), new Void_result());
            }

            public void TransferStatusCommand(int command, bool status, string sign)
            {
                Call("TransferStatusCommand", new CommandStatus_args(command, status, sign), new Void_result());
            }

            public int ContextMenusCommand(int command, string message, string sign)
            {
                // Success is returned only after Call has confirmed IsSet, so a reply without
                // field 0 throws rather than yielding 0.
                return Call("ContextMenusCommand", new CommandMessage_args(command, message, sign), new I32_result()).Success;
            }

            public int GetFileState(string message, string sign)
            {
                return Call("GetFileState", new GetFileState_args(message, sign), new I32_result()).Success;
            }

            public string GetMessageCommand(int command, string message, string sign)
            {
                return Call("GetMessageCommand", new CommandMessage_args(command, message, sign), new String_result()).Success;
            }

            public List<string> GetMessageListCommand(int command, string message, string sign)
            {
                return Call("GetMessageListCommand", new CommandMessage_args(command, message, sign), new StringList_result()).Success;
            }

            public bool KeepServeListener(int command, bool status, string sign)
            {
                return Call("KeepServeListener", new CommandStatus_args(command, status, sign), new Bool_result()).Success;
            }

            public bool PushMessageCommand(int command, string message, string sign)
            {
                return Call("PushMessageCommand", new CommandMessage_args(command, message, sign), new Bool_result()).Success;
            }

            public bool PushMessageListCommand(int command, List<string> messageList, string sign)
            {
                return Call("PushMessageListCommand", new PushMessageListCommand_args(command, messageList, sign), new Bool_result()).Success;
            }

            public bool PushStatusCommand(int command, bool status, string sign)
            {
                return Call("PushStatusCommand", new CommandStatus_args(command, status, sign), new Bool_result()).Success;
            }

            /// <summary>
            /// Sends the call and reads its reply into result. An exception reply is thrown as the
            /// TApplicationException it carries; a reply without the value the method returns is a
            /// MissingResult.
            /// </summary>
            private T Call<T>(string name, TBase args, T result) where T : Result
            {
                oprot.WriteMessageBegin(new TMessage(name, TMessageType.Call, ++seqid));
                args.Write(oprot);
                oprot.WriteMessageEnd();
                // The flush pushes the request out before the blocking read below; without it, a
                // buffered transport could hold the request while both sides wait.
                oprot.Transport.Flush();

                TMessage msg = iprot.ReadMessageBegin();
                if (msg.Type == TMessageType.Exception)
                {
                    TApplicationException x = TApplicationException.Read(iprot);
                    // Ends the exception message before throwing, so the protocol sits at the next
                    // message if the caller keeps using this client.
                    iprot.ReadMessageEnd();
                    throw x;
                }
                result.Read(iprot);
                iprot.ReadMessageEnd();
                // Checked only after the message end has been read, so the reply is fully consumed
                // even when MissingResult is thrown.
                if (!result.IsSet)
                {
                    throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, name + " failed: unknown result");
                }
                return result;
            }
        }

        /// <summary>
        /// Answers the calls of one connection with the given handler. An unknown method has its
        /// args skipped and is answered with an UnknownMethod exception; a handler that throws is
        /// answered with an InternalError exception. The connection stays open in both cases.
        /// </summary>
        public class Processor : TProcessor
        {
            /// <summary>
            /// Each entry reads one call's args from the input protocol and writes its reply to the
            /// output protocol under the given sequence id.
            /// </summary>
            private delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);

            private readonly Dictionary<string, ProcessFunction> processMap = new Dictionary<string, ProcessFunction>();

            public Processor(ISync iface)
            {
                // Every entry creates fresh args and result objects per request, so no struct
                // state survives between calls. The entries for calls with a return value assign
                // Success, which is what marks the numeric results as set.
                processMap["TransferMessageCommand"] = (id, i, o) => Run(id, "TransferMessageCommand", i, o, new CommandMessage_args(), new Void_result(), (a, r) => iface.TransferMessageCommand(a.Command, a.Message, a.Sign));
                processMap["TransferStatusCommand"] = (id, i, o) => Run(id, "TransferStatusCommand", i, o, new CommandStatus_args(), new Void_result(), (a, r) => iface.TransferStatusCommand(a.Command, a.Status, a.Sign));
                processMap["ContextMenusCommand"] = (id, i, o) => Run(id, "ContextMenusCommand", i, o, new CommandMessage_args(), new I32_result(), (a, r) => r.Success = iface.ContextMenusCommand(a.Command, a.Message, a.Sign));
                processMap["GetFileState"] = (id, i, o) => Run(id, "GetFileState", i, o, new GetFileState_args(), new I32_result(), (a, r) => r.Success = iface.GetFileState(a.Message, a.Sign));
                processMap["GetMessageCommand"] = (id, i, o) => Run(id, "GetMessageCommand", i, o, new CommandMessage_args(), new String_result(), (a, r) => r.Success = iface.GetMessageCommand(a.Command, a.Message, a.Sign));
                processMap["GetMessageListCommand"] = (id, i, o) => Run(id, "GetMessageListCommand", i, o, new CommandMessage_args(), new StringList_result(), (a, r) => r.Success = iface.GetMessageListCommand(a.Command, a.Message, a.Sign));
                processMap["KeepServeListener"] = (id, i, o) => Run(id, "KeepServeListener", i, o, new CommandStatus_args(), new Bool_result(), (a, r) => r.Success = iface.KeepServeListener(a.Command, a.Status, a.Sign));
                processMap["PushMessageCommand"] = (id, i, o) => Run(id, "PushMessageCommand", i, o, new CommandMessage_args(), new Bool_result(), (a, r) => r.Success = iface.PushMessageCommand(a.Command, a.Message, a.Sign));
                processMap["PushMessageListCommand"] = (id, i, o) => Run(id, "PushMessageListCommand", i, o, new PushMessageListCommand_args(), new Bool_result(), (a, r) => r.Success = iface.PushMessageListCommand(a.Command, a.MessageList, a.Sign));
                processMap["PushStatusCommand"] = (id, i, o) => Run(id, "PushStatusCommand", i, o, new CommandStatus_args(), new Bool_result(), (a, r) => r.Success = iface.PushStatusCommand(a.Command, a.Status, a.Sign));
            }

            /// <summary>
            /// Reads only the message header here; the entry found by name reads the rest of the
            /// request.
            /// </summary>
            public bool Process(TProtocol iprot, TProtocol oprot)
            {
                TMessage msg = iprot.ReadMessageBegin();
                ProcessFunction fn;
                if (!processMap.TryGetValue(msg.Name, out fn))
                {
                    // Skipping the args as one struct keeps the stream aligned, so the next
                    // Process call starts at a message header.
                    TProtocolUtil.Skip(iprot, TType.Struct);
                    iprot.ReadMessageEnd();
                    WriteException(oprot, msg.Name, msg.SeqID, new TApplicationException(TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'"));
                    return true;
                }
                fn(msg.SeqID, iprot, oprot);
                // Exceptions from reading the header or the args are not caught here and reach
                // Process's caller.
                return true;
            }

            private static void Run<TArgs, TResult>(int seqid, string name, TProtocol iprot, TProtocol oprot, TArgs args, TResult result, Action<TArgs, TResult> call)
                where TArgs : TBase
                where TResult : TBase
            {
                // The args and the message end are read before the handler runs, so the request is
                // fully consumed whether or not the handler throws.
                args.Read(iprot);
                iprot.ReadMessageEnd();
                try
                {
                    call(args, result);
                }
                catch (Exception ex)
                {
                    // The full exception goes only to the log, and the caller receives the fixed
                    // text "Internal error." with no reply struct.
                    LogHelper.WriteErrorLog("IPC " + name + ": " + ex);
                    WriteException(oprot, name, seqid, new TApplicationException(TApplicationException.ExceptionType.InternalError, "Internal error."));
                    return;
                }
                // Echoes the request's name and sequence id; for a void call the result writes
                // only the stop marker.
                oprot.WriteMessageBegin(new TMessage(name, TMessageType.Reply, seqid));
                result.Write(oprot);
                oprot.WriteMessageEnd();
                oprot.Transport.Flush();
            }

            private static void WriteException(TProtocol oprot, string name, int seqid, TApplicationException x)
            {
                // Sends message type Exception, which Client.Call reads as a TApplicationException
                // and throws.
                oprot.WriteMessageBegin(new TMessage(name, TMessageType.Exception, seqid));
                x.Write(oprot);
                oprot.WriteMessageEnd();
                oprot.Transport.Flush();
            }
        }
    }
}
