/*
 * Drives the Thrift link between the program and its sync engine over loopback, from both ends.
 * The first group opens EngineClient connections to IPCServer, which MainPort starts once and
 * waits for, and checks that signed calls change ShareData while a call with another sign, or an
 * unknown method, is refused. The second group runs a thread-pool Thrift server backed by
 * EngineRecorder on a free port, points ShareData.SyncPort at it and resets IPCClient so that its
 * pushes land in the recorder. Signs and messages cross the wire as hex of
 * SecurityHelper-protected UTF-8, built by Protect and read back by Unprotect.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils.Helpers;
using Thrift;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using Xunit;

namespace SyreBex.Tests
{
    /// <summary>
    /// The sync-engine link over loopback, the test playing the sync engine: its Thrift client calls
    /// IPCServer, and its Thrift server takes what IPCClient pushes. IPCServer reads the program's
    /// service addresses, so these tests run in the server's collection, after it has set them.
    /// </summary>
    [Collection(TestCloudServer.Collection)]
    public class IpcTests
    {
        /// <summary>
        /// Both sides protect this text as the sign. The Lazy below stores it in
        /// ShareData.IPCSignSrc before IPCServer starts, and the client tests store it again, so
        /// calls signed with it are expected to pass.
        /// </summary>
        private const string SignSrc = "ipc-test-sign";

        /// <summary>
        /// IPCServer, started once on the port it chooses and publishes as ShareData.MainPort.
        /// </summary>
        private static readonly Lazy<int> MainPort = new Lazy<int>(() =>
        {
            // Set before the server starts, so calls signed with SignSrc match the sign the server
            // expects.
            ShareData.IPCSignSrc = SignSrc;
            IPCServer.GetInstance().StartServe();
            // The port is read through a delegate because StartServe may publish
            // ShareData.MainPort only once it listens; a value read once beforehand could be
            // stale.
            WaitUntilServing(() => ShareData.MainPort);
            // Lazy runs this body once, so every EngineClient shares one server. If
            // WaitUntilServing throws, Lazy caches that exception and rethrows it on each later
            // Value.
            return ShareData.MainPort;
        });

        [Fact]
        public void EnginePushOfItsSyncStatusIsKeptInTheProgramState()
        {
            using (var engine = new EngineClient())
            {
                // The test expects command 3 with status true to be stored as IsDriveSyncing and
                // the call to be answered with true.
                Assert.True(engine.Client.PushStatusCommand(3, true, Protect(SignSrc)));
            }
            Assert.True(ShareData.IsDriveSyncing);
        }

        [Fact]
        public void EngineCallWithAWrongSignIsRefused()
        {
            // Cleared first, so a true at the end could only come from the refused call below.
            ShareData.IsDriveTransfering = false;
            using (var engine = new EngineClient())
            {
                // The sign is protected and hex-encoded exactly like the accepted ones, so the
                // call differs from them only in the text being signed.
                Assert.False(engine.Client.PushStatusCommand(2, true, Protect("not-the-sign")));
            }
            Assert.False(ShareData.IsDriveTransfering);
        }

        [Fact]
        public void EngineAsksForItsPortAndGetsOneThatIsPublished()
        {
            string reply;
            using (var engine = new EngineClient())
            {
                // Command 5 with the protected text SyncPort asks for the engine's port. The reply
                // is protected too, so Unprotect has to run before parsing.
                reply = engine.Client.GetMessageCommand(5, Protect("SyncPort"), Protect(SignSrc));
            }
            string port = Unprotect(reply);
            // int.Parse throws on a reply that is not a number, and that also fails the test.
            Assert.True(int.Parse(port) > 0);
            Assert.Equal(ShareData.SyncPort.ToString(), port);
            // The same port is expected under the SyncPort key of the SyncSetting section in the
            // settings ini file.
            Assert.Equal(port, new IniFileHelper(FileHelper.SettingSyncPath).IniReadValue("SyncSetting", "SyncPort"));
        }

        [Fact]
        public void UnknownMethodIsAnsweredWithAnApplicationExceptionAndTheConnectionStays()
        {
            using (var engine = new EngineClient())
            {
                // The raw call is written by hand because the generated IPC.Client has no method
                // for a name the service lacks. It is framed like a real call: a message header
                // and an args struct with one i32 field.
                TProtocol prot = engine.Protocol;
                prot.WriteMessageBegin(new TMessage("NoSuchMethod", TMessageType.Call, 1));
                prot.WriteStructBegin(new TStruct("NoSuchMethod_args"));
                prot.WriteFieldBegin(new TField("command", TType.I32, 1));
                prot.WriteI32(7);
                prot.WriteFieldEnd();
                prot.WriteFieldStop();
                prot.WriteStructEnd();
                prot.WriteMessageEnd();
                // Flush sends whatever the transport holds before the reply is read.
                prot.Transport.Flush();

                // The reply is also read by hand: an Exception message whose body is a
                // TApplicationException. Reading it to the end keeps the stream aligned for the
                // next call.
                TMessage reply = prot.ReadMessageBegin();
                TApplicationException x = TApplicationException.Read(prot);
                prot.ReadMessageEnd();
                Assert.Equal(TMessageType.Exception, reply.Type);
                Assert.Equal(TApplicationException.ExceptionType.UnknownMethod, x.Type);

                // A normal signed call on the same connection afterwards shows that the server
                // kept the connection open and its stream in step.
                Assert.True(engine.Client.PushStatusCommand(9, true, Protect(SignSrc)));
            }
            // Command 9 is expected to set isRegisteredWithShell.
            Assert.True(ShareData.isRegisteredWithShell);
        }

        [Fact]
        public void ClientPushesStatusAndQueriesToTheEngine()
        {
            // Here the test plays the engine: EngineRecorder answers IPCClient's pushes on a free
            // loopback port.
            var recorder = new EngineRecorder();
            int port = GetAvailablePortHelper.GetFirstAvailablePort();
            // Through RecorderFactory, each accepted connection gets its own IPC.Processor, all
            // over the one recorder.
            var server = new TThreadPoolServer(new RecorderFactory(recorder), new TServerSocket(new TcpListener(System.Net.IPAddress.Loopback, port)),
                new TTransportFactory(), new TBinaryProtocol.Factory());
            // Serve blocks, so it runs on a background thread that cannot keep the test process
            // alive.
            new Thread(server.Serve) { IsBackground = true }.Start();
            WaitUntilServing(() => port);
            try
            {
                ShareData.IPCSignSrc = SignSrc;
                ShareData.SyncPort = port;
                // Reset after SyncPort is set, so the next GetInstance is expected to connect to
                // this port rather than to one from an earlier test.
                IPCClient.ResetClient();
                Assert.True(IPCClient.GetInstance().PushStatusCommand(7, true));
                Assert.True(IPCClient.GetInstance().PushMessageCommand(2, CommandType.GetFileTransStatus));
                // The recorder logs each push with its sign decrypted. The message of the second
                // push is expected to arrive as the text 0 for GetFileTransStatus.
                Assert.Equal(new[] { "PushStatusCommand 7 True " + SignSrc, "PushMessageCommand 2 0 " + SignSrc }, recorder.Calls);
            }
            finally
            {
                // Reset again so later tests do not reuse a client made for this server, which
                // stops below.
                IPCClient.ResetClient();
                server.Stop();
            }
        }

        [Fact]
        public void ClientPushFailsQuietlyWhenTheEngineIsNotListening()
        {
            // Nothing is started on this port, so the push has no engine to reach. The test
            // expects false rather than an exception.
            ShareData.SyncPort = GetAvailablePortHelper.GetFirstAvailablePort();
            IPCClient.ResetClient();
            Assert.False(IPCClient.GetInstance().PushStatusCommand(8, true));
        }

        private static string Protect(string text)
        {
            // UTF-8 bytes go through SecurityHelper.Protect and then to hex, the form both sides
            // exchange. Unprotect passes the same false flag to reverse it.
            return SecurityHelper.ByteToHexStr(SecurityHelper.Protect(Encoding.UTF8.GetBytes(text), false));
        }

        private static string Unprotect(string hex)
        {
            return Encoding.UTF8.GetString(SecurityHelper.Unprotect(hex, false));
        }

        /// <summary>
        /// Waits until something accepts connections on the port (read anew each try, since a
        /// server may publish it only as it starts).
        /// </summary>
        private static void WaitUntilServing(Func<int> port)
        {
            // Up to 100 tries with 100 ms sleeps between them, at least ten seconds of waiting,
            // before giving up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A connection that opens is closed at once. Any exception counts as not
                    // serving yet and leads to another try.
                    using (new TcpClient("127.0.0.1", port()))
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("nothing listens on port " + port());
        }

        /// <summary>
        /// The engine's connection to IPCServer.
        /// </summary>
        private sealed class EngineClient : IDisposable
        {
            /// <summary>
            /// Reading MainPort.Value here starts IPCServer on first use. The 5000 ms timeout
            /// bounds each socket operation, so a missing reply fails instead of hanging.
            /// </summary>
            private readonly TSocket socket = new TSocket("127.0.0.1", MainPort.Value, 5000);

            public EngineClient()
            {
                socket.Open();
                Protocol = new TBinaryProtocol(socket);
                Client = new IPC.Client(Protocol);
            }

            public TProtocol Protocol { get; }

            public IPC.Client Client { get; }

            public void Dispose()
            {
                socket.Close();
            }
        }

        private sealed class RecorderFactory : TProcessorFactory
        {
            private readonly EngineRecorder recorder;

            public RecorderFactory(EngineRecorder recorder)
            {
                this.recorder = recorder;
            }

            /// <summary>
            /// Builds a new processor for each accepted connection, all recording into the same
            /// recorder.
            /// </summary>
            public TProcessor GetProcessor(TTransport trans, TServer server = null)
            {
                return new IPC.Processor(recorder);
            }
        }

        /// <summary>
        /// The engine's side of the pushes: records each with its message and sign decrypted, and
        /// answers yes.
        /// </summary>
        private sealed class EngineRecorder : IPC.Iface
        {
            public List<string> Calls { get; } = new List<string>();

            public bool PushStatusCommand(int command, bool status, string sign)
            {
                // The sign is decrypted, so the test compares plain text with SignSrc.
                Calls.Add($"PushStatusCommand {command} {status} {Unprotect(sign)}");
                return true;
            }

            public bool PushMessageCommand(int command, string message, string sign)
            {
                Calls.Add($"PushMessageCommand {command} {Unprotect(message)} {Unprotect(sign)}");
                return true;
            }

            /// <summary>
            /// Only the two pushes above are recorded; the remaining service calls throw instead of
            /// answering.
            /// </summary>
            public void TransferMessageCommand(int command, string message, string sign) => throw new NotSupportedException();

            public void TransferStatusCommand(int command, bool status, string sign) => throw new NotSupportedException();

            public int ContextMenusCommand(int command, string message, string sign) => throw new NotSupportedException();

            public int GetFileState(string message, string sign) => throw new NotSupportedException();

            public string GetMessageCommand(int command, string message, string sign) => throw new NotSupportedException();

            public List<string> GetMessageListCommand(int command, string message, string sign) => throw new NotSupportedException();

            public bool KeepServeListener(int command, bool status, string sign) => throw new NotSupportedException();

            public bool PushMessageListCommand(int command, List<string> messageList, string sign) => throw new NotSupportedException();
        }
    }
}
