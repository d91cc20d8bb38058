using System;
using System.Text;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// 向同步盘推送状态和消息：连到同步盘在 ShareData.SyncPort（回环地址）上的 IPC 服务，每次调用带上
    /// 签名，消息加密后以十六进制发送，与 IPCServer 收到的格式相同。
    /// </summary>
    public class IPCClient
    {
        /// <summary>
        /// Milliseconds a push may wait for the sync engine before it counts as failed.
        /// </summary>
        private const int Timeout = 5000;

        private static IPCClient instance = null;
        private static readonly object locker = new object();

        /// <summary>
        /// One call at a time on the connection.
        /// </summary>
        private readonly object callLocker = new object();
        private TTransport transport;
        private IPC.Client pushClient;

        public static IPCClient GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new IPCClient();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Closes the connection and drops the instance, so the next GetInstance connects anew
        /// (to the port the sync engine serves on now).
        /// </summary>
        public static void ResetClient()
        {
            lock (locker)
            {
                if (instance != null)
                {
                    instance.Close();
                    instance = null;
                }
            }
        }

        /// <summary>
        /// 连接同步盘的 IPC 服务；已连接时不做任何事。连接失败抛出异常。
        /// </summary>
        public void StartConnectAndListen()
        {
            lock (callLocker)
            {
                if (pushClient != null)
                {
                    return;
                }
                TSocket socket = new TSocket("127.0.0.1", ShareData.SyncPort, Timeout);
                socket.Open();
                transport = socket;
                pushClient = new IPC.Client(new TBinaryProtocol(transport));
                LogHelper.WriteTraceLog("IPCClient connected to SyncPort:" + ShareData.SyncPort);
            }
        }

        /// <summary>
        /// 推送状态。Once the client's tasks are cancelled at exit nothing more is pushed, except
        /// the calls that pass IgnoreToken (the logout and exit codes). Returns the sync engine's
        /// answer, or false when the push could not be made.
        /// </summary>
        public bool PushStatusCommand(int command, bool status = true, bool IgnoreToken = false)
        {
            return Push(IgnoreToken, "PushStatusCommand " + command, client => client.PushStatusCommand(command, status, Sign()));
        }

        /// <summary>
        /// 推送消息（加密后发送）；null 作为空串发送。
        /// </summary>
        public bool PushMessageCommand(int command, string message)
        {
            return Push(false, "PushMessageCommand " + command, client => client.PushMessageCommand(command, Protect(message ?? string.Empty), Sign()));
        }

        /// <summary>
        /// 向同步盘查询（如 GetFileTransStatus：是否还有传输任务），查询类别以其数值发送。
        /// </summary>
        public bool PushMessageCommand(int command, CommandType commandType)
        {
            return PushMessageCommand(command, ((int)commandType).ToString());
        }

        private bool Push(bool ignoreToken, string what, Func<IPC.Client, bool> call)
        {
            if (!ignoreToken && ShareData.TaskCancelToken.IsCancellationRequested)
            {
                return false;
            }
            lock (callLocker)
            {
                try
                {
                    StartConnectAndListen();
                    return call(pushClient);
                }
                catch (Exception ex)
                {
                    // A broken connection is dropped, so the next push connects again.
                    LogHelper.WriteErrorLog("IPCClient " + what + " failed:" + ex.Message);
                    Close();
                    return false;
                }
            }
        }

        private void Close()
        {
            lock (callLocker)
            {
                if (transport != null)
                {
                    transport.Close();
                }
                transport = null;
                pushClient = null;
            }
        }

        /// <summary>
        /// The sign IPCServer.VerifySign accepts: ShareData.IPCSignSrc protected for the current
        /// user, as uppercase hex.
        /// </summary>
        private static string Sign()
        {
            return Protect(ShareData.IPCSignSrc);
        }

        private static string Protect(string text)
        {
            return SecurityHelper.ByteToHexStr(SecurityHelper.Protect(Encoding.UTF8.GetBytes(text), false));
        }
    }
}
