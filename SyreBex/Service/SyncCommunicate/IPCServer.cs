/*
 * Runs a Thrift RPC server on the loopback interface and answers commands from other local
 * processes by reading and writing shared state in ShareData. Callers should obtain the singleton
 * with GetInstance and call StartServe; the listener itself runs on a pool task. Each connection
 * is handed to IPCProcessorFactory, which wraps a fresh IPCServer, so handlers share nothing
 * through instance fields, only through statics. Every handler first checks the sign with
 * VerifySign and usually unprotects the message with SecurityHelper before branching on the
 * command number. Replies that carry data are protected again and sent back as uppercase hex text.
 */
using SyreBex.Global;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using System.Threading.Tasks;
using SyreBex.Utils.Helpers;
using SyreBex.Service.OperationLog;
using Newtonsoft.Json;
using SyreBex.Utils.SyncDriver;
using SyreBex.Service.Static;
using PushProxy;
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel;

namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// Implements both Thrift service interfaces: IPC.Iface for the two public Transfer methods,
    /// and IPC.ISync through explicit implementations, which are reachable only through that
    /// interface.
    /// </summary>
    public class IPCServer : IPC.Iface, IPC.ISync
    {
        /// <summary>
        /// Mixed into the subscribe channel hash in GetSyncSubChannel; that method also requires it
        /// to be non-empty.
        /// </summary>
        private const string AppChannelId = "<APP_CHANNEL_ID>";

        /// <summary>
        /// Holds connection transports added by IPCProcessorFactory. Any code that reads or changes
        /// the list should lock on the list itself, as the factory does, because it is filled from
        /// server pool threads.
        /// </summary>
        public  static List<TTransport> TransportCollection= new List<TTransport>();
        /// <summary>
        /// Lazily created by GetInstance and guarded by locker. Per-connection handlers built by
        /// the factory are separate objects, not this one.
        /// </summary>
        private static IPCServer instance = null;
        private static readonly object locker = new object();
        private static TServerTransport transport;
        private static TThreadPoolServer server;

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from each building one.
        /// </summary>
        public static IPCServer GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new IPCServer();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Returns at once, because Start moves the blocking Serve call onto a pool task.
        /// </summary>
        public void StartServe()
        {
            Start();
        }

        /// <summary>
        /// Closes the listening socket and stops the pool server last created by Start, then starts
        /// a new pair. It can run when nothing has started yet, because both statics are
        /// null-checked.
        /// </summary>
        public void ReStartServe()
        {
            if (transport != null)
            {
                transport.Close();
            }
            if (server != null)
            {
                server.Stop();
            }
            Start();
        }

        /// <summary>
        /// Start does not wait for the server to be up. The statics transport and server are
        /// assigned inside the task, so ReStartServe may run before they are set.
        /// </summary>
        private void Start()
        {
            try
            {
                // Serve blocks for the life of the server, so it runs on a pool thread instead of
                // the caller's thread.
                var task = Task.Run(() =>
                {
                    int MainPort = ShareData.MainPort;
                    // If the configured port is taken, the first free port replaces it and is
                    // saved both to the settings INI and to ShareData.MainPort, so later readers
                    // of either see the port actually bound. For example, if MainPort is busy and
                    // the helper returns a free port P, P is bound and written under key MainPort.
                    bool isPortAvailable = GetAvailablePortHelper.PortIsAvailable(MainPort);
                    if (!isPortAvailable)
                    {
                        MainPort = GetAvailablePortHelper.GetFirstAvailablePort();
                        UpdateWriteSyncIni(FileHelper.SettingSyncPath, "MainPort", MainPort.ToString());
                        ShareData.MainPort = MainPort;
                    }
                    transport = new TServerSocket(new TcpListener(System.Net.IPAddress.Parse("127.0.0.1"), MainPort));
                    //工厂包装可以处理底层传输协议（例如通过管道发送的消息）
                    TTransportFactory TransportFactory = new TTransportFactory();
                    //工厂包装器使用二进制编码将消息打包
                    TProtocolFactory protocolFactory = new TBinaryProtocol.Factory();
                    //不真正的创建线程池，而只是使用线程池里的线程（线程可以重用）
                    //新的连接会等到，直到线程池的线程释放，如果池大小已经达到服务端将不能服务，直到有线程可用
                    server = new TThreadPoolServer(getProcessorFactory(), transport, TransportFactory, protocolFactory);
                    // Blocks here, accepting connections until server.Stop is called, for example
                    // from ReStartServe.
                    server.Serve();
                });
            }
            catch (Exception Xcpt)
            {
                if (transport != null)
                {
                    transport.Close();
                }
                if (server != null)
                {
                    server.Stop();
                }
                Console.WriteLine(Xcpt);
            }
        }

        /// <summary>
        /// Writes one key into the "SyncSetting" section of the given INI file. Used for MainPort
        /// in Start and SyncPort in GetMessageCommand.
        /// </summary>
        private void UpdateWriteSyncIni(string syncSettingPath, string key, string value)
        {
            IniFileHelper ini = new IniFileHelper(syncSettingPath);
            ini.IniWriteValue("SyncSetting", key, value);
        }

        /// <summary>
        /// A new factory is made per Start call; it is shown below and builds one handler per
        /// connection.
        /// </summary>
        private TProcessorFactory getProcessorFactory()
        {
            return new IPCProcessorFactory();
        }


        /// <summary>
        /// One-way notification entry point. It checks the sign, decodes the message as UTF-8 with
        /// NUL characters removed, then runs the action for the command number 1 to 18. Any other
        /// number does nothing. Failed sign or decode is logged to both the local log and
        /// BiLogManager, and the method returns without acting.
        /// </summary>
        public void TransferMessageCommand(int command, string message, string sign)
        {
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("TransferMessageCommand:sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "TransferMessageCommand:sign verify fail", null);
                return;
            }

            //消息体解密
            byte[] UnprotecteData = SecurityHelper.Unprotect(message, false);
            // A null or empty result from Unprotect counts as failure. Nothing after this point
            // runs with an undecodable message.
            if (UnprotecteData == null || UnprotecteData.Length < 1)
            {
                LogHelper.WriteErrorLog($"TransferMessageCommand message unprotect fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "TransferMessageCommand message unprotect fail", null);
                return;
            }
            // Removing every "\0" drops NUL padding from the decoded bytes, for example "abc\0\0"
            // becomes "abc", so later equality checks on the text work.
            var unprotectMessage = System.Text.Encoding.UTF8.GetString(UnprotecteData).Replace("\0", "");
            try
            {
                // Cases that open windows or start processes wrap the work in Task.Run, so the IPC
                // call returns without waiting. Exceptions thrown inside those tasks do not reach
                // the catch below. The toast cases run inline.
                switch (command)
                {
                    case 1:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "CloseSyncRootWindow");
                        WindowOperaterHelper.OperaterFileExplorerBySyncRootChange();

                        break;
                    case 2:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "SpacePopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.SpacePopToastNotification();
                        break;
                    case 3:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "WillFullPopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.WillFullPopToastNotification(unprotectMessage);
                        break;
                    case 4:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "FileDeepPopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.FileDeepPopToastNotification(unprotectMessage, ShareData.PcclientProperties.MaxPathDepth);
                        break;
                    case 5:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "InsufficientPopToastNotification Provider");
                        SyncDriveToastNotificationProvider.Instance.InsufficientPopToastNotification(unprotectMessage);
                        break;
                    case 6:

                        //浏览器中点购买操作
                        if (unprotectMessage == "netdiskshellextens")
                        {
                            // Only when the decoded message equals the fixed marker string is a
                            // page-switch event logged before the window opens. Cases 13 and 16
                            // follow the same pattern with their own event types.
                            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.BrowserBuySpaceSwitchEvent, OperateType.CommonOpr);
                        }
                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "ShowPurchaseSpaceWindow Provider");
                            SyreBex.Global.AppManager.Instance.App?.ShowPurchaseSpaceWindow();
                        });

                        break;
                    case 7:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "FileIsDownloding Provider");
                        SyncDriveToastNotificationProvider.Instance.FileIsDownlodingtPopToastNotification(unprotectMessage);
                        break;
                    case 8:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "ShowRename Provider");
                        SyncDriveToastNotificationProvider.Instance.RenamePopToastNotification(unprotectMessage);
                        break;
                    case 9:

                        LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "ShowRenames Provider");
                        SyncDriveToastNotificationProvider.Instance.RenamesPopToastNotification(unprotectMessage);
                        break;
                    case 10:

                        SyreBex.Global.AppManager.Instance.App?.OpenDataMigratingWindow();
                        break;
                    case 11:

                        // The decoded message is written to the trace log only; ShowSetupWindow
                        // gets no argument.
                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, $"ShowSetupWindow Provider  {unprotectMessage}");
                            SyreBex.Global.AppManager.Instance.App?.ShowSetupWindow();
                        });
                        break;
                    case 12:

                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, "ShowFeedbackWindow Provider");
                            SyreBex.Global.AppManager.Instance.App?.ShowFeedbackWindow();
                        });
                        break;
                    case 13:

                        //浏览器中帮助与反馈操作
                        if (unprotectMessage == "netdiskshellextens")
                        {
                            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.BrowserHelpFeedbackEvent, OperateType.CommonOpr);
                        }
                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, unprotectMessage);
                            // Starts the help URL through the shell, which opens it with the
                            // default handler for the address.
                            System.Diagnostics.Process.Start(InterfaceDescription.HelpAndServiceUrl + "/index.html?appId=<HELP_APP_ID>&enterurl=syrira_app");
                        });
                        break;
                    case 14:

                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, unprotectMessage);
                            System.Diagnostics.Process.Start(InterfaceDescription.PortalUrl);
                        });
                        break;
                    case 15:
                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, unprotectMessage);
                            SyreBex.Global.AppManager.Instance.App.ShowMainWindow();
                        });
                        break;
                    case 16:
                        //浏览器中最近删除操作
                        if (unprotectMessage == "netdiskshellextens")
                        {
                            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.BrowserClearRecycleBinSwitchEvent, OperateType.CommonOpr);
                        }
                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, unprotectMessage);
                            SyreBex.Global.AppManager.Instance.App.ShowRecentlyDeletePage();
                        });
                        break;
                    case 17:
                        // Runs synchronously on the IPC thread, unlike the window cases; true is
                        // passed through as QuerySpace's only argument.
                        UserSpaceManager.QuerySpace(true);
                        break;
                    case 18:

                        Task.Run(() =>
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.SDiskCS, UpLogType.NoLog, GetType().Name, unprotectMessage);
                            // surl is the URL-encoded user center page. It becomes the innermost
                            // service parameter of the login URL built next.
                            string surl = EncoderHelper.UrlEncode($"{InterfaceDescription.CASBaseUrl}/AMW/portal/userCenter/index.html?" +
                            $"lang={ShareData.UserPropertiesShow.Language.ToLower()}&reqClientType=1&loginChannel=1000002");

                            // url is the login page, URL-encoded, with a service parameter
                            // appended. That parameter is the same login page again, whose own
                            // service parameter is surl, and the whole inner string is encoded
                            // once more. This gives three levels of nesting: user center inside
                            // login inside login.
                            string url = EncoderHelper.UrlEncode($"{InterfaceDescription.CASBaseUrl}/CAS/portal/login.html?validated=true&themeName=red&lang=" +
                            $"{ShareData.UserPropertiesShow.Language.ToLower()}&reqClientType=1&loginChannel=1000002&lang={ShareData.UserPropertiesShow.Language.ToLower()}") + $"&service=" +
                            $"{EncoderHelper.UrlEncode($"{InterfaceDescription.CASBaseUrl}/CAS/portal/login.html?validated=true&themeName=red&lang=" +
                                $"{ShareData.UserPropertiesShow.Language.ToLower()}&reqClientType=1&loginChannel=1000002&lang={ShareData.UserPropertiesShow.Language.ToLower()}" +
                                $"&service={surl}")}";

                            // The final address is the logout endpoint, with the nested url as
                            // loginUrl and the lowercased language as countryCode. It is opened
                            // through the shell.
                            string ssurl = $"{InterfaceDescription.CASBaseUrl}/AMW/logout?countryCode={ShareData.UserPropertiesShow.Language.ToLower()}&reqClientType=1&loginChannel=1000002&loginUrl={url}";
                            System.Diagnostics.Process.Start(ssurl);
                        });
                        break;
                }
            }
            catch (Exception Xcpt)
            {
                LogHelper.WriteErrorLog($"GetSyncSubChannel:{Xcpt.Message}");
            }
        }

        /// <summary>
        /// Checks only the sign. When the check passes, the method returns without doing anything
        /// else.
        /// </summary>
        public void TransferStatusCommand(int command, bool status, string sign)
        {
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("TransferStatusCommand:sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "TransferStatusCommand:sign verify fail", null);
                return;
            }
        }

        /// <summary>
        /// A sign passes when it unprotects to bytes whose UTF-8 text, with every NUL removed,
        /// equals ShareData.IPCSignSrc exactly. A null or empty unprotect result fails at once.
        /// </summary>
        public bool VerifySign(string waitVerifySignStr)
        {
            byte[] UnprotecteData = SecurityHelper.Unprotect(waitVerifySignStr, false);
            if (UnprotecteData == null || UnprotecteData.Length < 1)
            {
                return false;
            }
            var message = System.Text.Encoding.UTF8.GetString(UnprotecteData);
            // The comparison is ordinal and case-sensitive through string !=. NULs are stripped
            // only from the decoded side.
            if (ShareData.IPCSignSrc != message.Replace("\0", "")) { return false; }
            return true;
        }

        #region 同步盘通过IPC与同步盘右击菜单进行通讯
        /// <summary>
        /// Returns 0 on every path: after a failed sign, after a failed message decode, and when
        /// both succeed. The decoded bytes are not otherwise used.
        /// </summary>
        int IPC.ISync.ContextMenusCommand(int command, string message, string sign)
        {
            LogHelper.WriteDebugLog("IPCServer ContextMenusCommand");
            int result = 0;
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("ContextMenusCommand sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "ContextMenusCommand sign verify fail", null);
                return result;
            }

            //消息体解密
            byte[] UnprotecteData = SecurityHelper.Unprotect(message, false);
            if (UnprotecteData == null || UnprotecteData.Length < 1)
            {
                LogHelper.WriteErrorLog("ContextMenusCommand message unprotect fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "ContextMenusCommand message unprotect fail", null);
                return result;
            }
            return result;
        }
        #endregion

        #region 右击获取文件状态
        /// <summary>
        /// Like ContextMenusCommand, this returns 0 whether the checks fail or pass.
        /// </summary>
        int IPC.ISync.GetFileState(string message, string sign)
        {
            LogHelper.WriteDebugLog("IPCServer GetFileState");
            int result = 0;
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("GetFileState sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "GetFileState sign verify fail", null);
                return result;
            }

            //消息体解密
            byte[] UnprotecteData = SecurityHelper.Unprotect(message, false);
            if (UnprotecteData == null || UnprotecteData.Length < 1)
            {
                LogHelper.WriteErrorLog("GetFileState message unprotect fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "GetFileState message unprotect fail", null);
                return result;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Returns one value chosen by command: 0 access token, 1 user id, 4 a freshly exchanged
        /// access token, 5 the sync port, 6 the two HMAC keys as JSON. The message must decode, but
        /// its content does not affect the reply. A failed check or an unknown command returns "".
        /// </summary>
        string IPC.ISync.GetMessageCommand(int command, string message, string sign)
        {
            string result = "";
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("GetMessageCommand sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "GetMessageCommand sign verify fail", null);
                return result;
            }

            //消息体解密
            byte[] UnprotecteData = SecurityHelper.Unprotect(message, false);
            if (UnprotecteData == null || UnprotecteData.Length < 1)
            {
                LogHelper.WriteErrorLog("GetMessageCommand message unprotect fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "GetMessageCommand message unprotect fail", null);
                return result;
            }
            // Commands 2 and 3 and any other unlisted number fall to default and return "".
            switch (command)
            {
                case 0:
                    result = ShareData.UserInfo.AT;
                    break;
                case 1:
                    result = ShareData.UserInfo.UserId;
                    break;
                case 4:
                    LogHelper.WriteDebugLog("AccessToken Request");
                    // Trades the stored refresh token for a new access token through RTChangeAT. A
                    // null response leaves result empty, and the log writes "***" in place of a
                    // real token.
                    ResultAT resultAt = RTChangeAT.GetAT(ShareData.UserInfo.RT);
                    if (resultAt != null)
                    {
                        result = resultAt.token;
                    }
                    LogHelper.WriteDebugLog("Send accessToken :" + (string.IsNullOrEmpty(result) ? "empty" : "***"));
                    break;
                case 5:
                    //检查端口是有占用，被占用，重新选取一个安全的端口
                    int SyncPort = ShareData.SyncPort;
                    // Resolves the sync port like Start does for MainPort. Unlike Start, the INI
                    // is written on every call, even when the port is unchanged.
                    bool isPortAvailable = GetAvailablePortHelper.PortIsAvailable(SyncPort);
                    if (!isPortAvailable)
                    {
                        SyncPort = GetAvailablePortHelper.GetFirstAvailablePort();
                        ShareData.SyncPort = SyncPort;
                    }
                    UpdateWriteSyncIni(FileHelper.SettingSyncPath, "SyncPort", SyncPort.ToString());
                    LogHelper.WriteTraceLog($"Get SyncPort for DriveServer:{SyncPort.ToString()}");
                    result = SyncPort.ToString();
                    break;
                case 6:
                    // Serialised as a JSON object with two keys, for example
                    // {"G_HMAC_MK1_KEY":"…","G_HMAC_MK2_KEY":"…"}.
                    Dictionary<string, string> hmackey = new Dictionary<string, string>();
                    hmackey["G_HMAC_MK1_KEY"] = ShareData.PcclientProperties.G_HMAC_MK1_KEY;
                    hmackey["G_HMAC_MK2_KEY"] = ShareData.PcclientProperties.G_HMAC_MK2_KEY;
                    result = JsonConvert.SerializeObject(hmackey);
                    break;
                default:
                    break;
            }

            //消息体加密
            try
            {
                // An empty result is sent as "" and is not protected, so callers can tell a miss
                // from a value.
                if (!result.Equals(string.Empty))
                {
                    // BitConverter.ToString gives dash-separated hex, which is then stripped and
                    // uppercased. For example, bytes 0x0A and 0xFF become "0A-FF" and then "0AFF".
                    result = BitConverter.ToString(SecurityHelper.Protect(Encoding.UTF8.GetBytes(result), false)).Replace("-", "").ToUpper();
                }
            }
            catch (Exception Xcpt)
            {
                LogHelper.WriteErrorLog($"GetMessageCommand Protect error:{command}{Xcpt.Message}");
            }
            return result;
        }
        /// <summary>
        /// Same protocol as GetMessageCommand, but the reply is a list. It holds one protected hex
        /// string on success and is empty on a failed check, an unknown command, or a protect
        /// error.
        /// </summary>
        List<string> IPC.ISync.GetMessageListCommand(int command, string message, string sign)
        {
            List<string> resultList = new List<string>();
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("GetMessageListCommand sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "GetMessageListCommand sign verify fail", null);
                return resultList;
            }

            //消息体解密
            byte[] UnprotecteData = SecurityHelper.Unprotect(message, false);
            if (UnprotecteData == null || UnprotecteData.Length < 1)
            {
                LogHelper.WriteErrorLog("GetMessageListCommand message unprotect fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "GetMessageListCommand message unprotect fail", null);
                return resultList;
            }
            // The decoded text is used only as a trace marker in case 2.
            var unprotectMessage = System.Text.Encoding.UTF8.GetString(UnprotecteData).Replace("\0", "");
            string result = string.Empty;
            switch (command)
            {
                case 0:

                    // Builds the full settings bundle for the caller as a string-to-string
                    // dictionary. Non-string values are turned into text with ToString, or into
                    // nested JSON for OmInfoList.
                    string PushToken = PushProxyService.GetInstance().GetToken(ShareData.MacAddressEncryptHash);
                    Dictionary<string, string> temp = new Dictionary<string, string>();
                    temp["AT"] = ShareData.UserInfo.AT;
                    temp["UserId"] = ShareData.UserInfo.UserId;
                    temp["PushToken"] = PushToken == null ? string.Empty : PushToken;
                    temp["MacAddress"] = ShareData.MacAddressEncrypt;
                    temp["OperationLogSwitchState"] = ShareData.UserPropertiesShow.LogSwitchState.ToString();
                    temp["OmInfoList"] = JsonConvert.SerializeObject(ShareData.PcclientProperties);
                    // GetSyncSubChannel also stores the channel id in ShareData as a side effect,
                    // and returns "" when no user id is known.
                    temp["SubscribeChannelId"] = GetSyncSubChannel();
                    temp["HelpGuideDocument"] = ConvertHelper.ByteToHexString(Encoding.Default.GetBytes(ShareData.SyncDiskDocumentation));
                    // The flag is sent inverted: a true ShowGalvorioDriveTray becomes "0" and
                    // false becomes "1".
                    if (ShareData.UserPropertiesShow.ShowGalvorioDriveTray)
                    {
                        temp["IsShowGalvorioDriveTrayStr"] = "0";
                    }
                    else
                    {
                        temp["IsShowGalvorioDriveTrayStr"] = "1";
                    }
                    temp["RSAPublicKey"] = ShareData.PcclientProperties.RSAPublicKey;
                    temp["CountryCode"] = ShareData.UserInfo.CountryCode;
                    temp["Language"] = ShareData.UserPropertiesShow.Language;
                    temp["PushLogWaitTime"] = ShareData.PcclientProperties.PushLogWaitTime.ToString();
                    temp["PushLogSize"] = ShareData.PcclientProperties.PushLogSize.ToString();
                    temp["PushLogMaxWaitTime"] = ShareData.PcclientProperties.PushLogMaxWaitTime.ToString();
                    temp["DeviceBrand"] = OSHelper.GetBiosVendor();
                    temp["DeviceManufacturer"] = OSHelper.GetBiosManufacturer();
                    temp["ChangesNotifyTimeDiff"] = ShareData.PcclientProperties.ChangesNotifyTimeDifference.ToString();
                    temp["PingURLs"] = ShareData.PcclientProperties.PingURLs.ToString();
                    temp["RecentDataListLimit"] = ShareData.PcclientProperties.RecentDataListLimit.ToString();
                    temp["G_HMAC_MK1_KEY"] = ShareData.PcclientProperties.G_HMAC_MK1_KEY;
                    temp["G_HMAC_MK2_KEY"] = ShareData.PcclientProperties.G_HMAC_MK2_KEY;

                    // The whole dictionary is serialised to a single JSON object, which is then
                    // protected below as one list entry.
                    result = JsonConvert.SerializeObject(temp);

                    break;
                case 1:
                    // A smaller bundle with only the push token, where null becomes "", and the
                    // subscribe channel id.
                    string pushToken = PushProxyService.GetInstance().GetToken(ShareData.MacAddressEncryptHash);
                    result = JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        ["PushToken"] = pushToken == null ? string.Empty : pushToken,
                        ["SyncSubChannel"] = GetSyncSubChannel()
                    });
                    break;
                case 2:
                    // Returns the user's head image path and transfer name as JSON, wrapped in
                    // Begin and End trace lines tagged with the decoded message.
                    LogHelper.WriteTraceLog($"{unprotectMessage}[Begin]");
                    var HeadAndNameInfos = new Dictionary<string, string>();
                    LogHelper.WriteDebugLog($"[IPC.ISync.GetMessageListCommand]UserName={ShareData.UserInfo.UserNameTransfer}, UserHeadUrl={ShareData.UserInfo.UserHeadImagePath}");
                    HeadAndNameInfos["UserHeadImagePath"] = ShareData.UserInfo.UserHeadImagePath;
                    HeadAndNameInfos["UserNameTransfer"] = ShareData.UserInfo.UserNameTransfer;
                    result = JsonConvert.SerializeObject(HeadAndNameInfos);
                    LogHelper.WriteTraceLog($"{unprotectMessage}[End]");
                    break;
                default:
                    break;
            }

            //消息体加密
            try
            {
                // If Protect throws, the error is logged and the list is returned with nothing
                // added.
                if (!result.Equals(string.Empty))
                {
                    resultList.Add(BitConverter.ToString(SecurityHelper.Protect(Encoding.UTF8.GetBytes(result), false)).Replace("-", "").ToUpper());
                }
            }
            catch (Exception Xcpt)
            {
                LogHelper.WriteErrorLog($"GetMessageListCommand Protect error:{command} {Xcpt.Message}");
            }
            return resultList;
        }

        /// <summary>
        /// Derives the subscribe channel id as a SHA-256 digest from EncryptHelper. It returns ""
        /// when there is no user, no user id, no AppChannelId, or when any step throws.
        /// </summary>
        private string GetSyncSubChannel()
        {
            try
            {
                if (ShareData.UserInfo != null &&
                !string.IsNullOrEmpty(ShareData.UserInfo.UserId) &&
                !string.IsNullOrEmpty(AppChannelId))
                {
                    // Input order matters for the digest: BIOS serial number, then user id, then
                    // AppChannelId, then the literal "Drive", joined with no separators.
                    string channelIdSource = OSHelper.GetBiosSerialNumber() + ShareData.UserInfo.UserId + AppChannelId + "Drive";
                    string syncChannelId = EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(channelIdSource));
                    LogHelper.WriteTraceLog("SyncChannelId :" + syncChannelId);
                    // Cached in ShareData each time it is computed, so other code can read the
                    // last channel id without hashing again.
                    ShareData.SyncDriveSubscribeChannelId = syncChannelId;
                    return syncChannelId;
                }
            }
            catch (Exception Xcpt)
            {
                LogHelper.WriteErrorLog($"GetSyncSubChannel:{Xcpt.Message}");
            }
            return string.Empty;
        }

        /// <summary>
        /// After a valid sign it restarts the listener through ReStartServe. It returns false
        /// whether the sign check fails or the restart runs.
        /// </summary>
        bool IPC.ISync.KeepServeListener(int command, bool status, string sign)
        {
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("KeepServeListener sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "KeepServeListener sign verify fail", null);
                return false;
            }
            ReStartServe();
            return false;
        }
        /// <summary>
        /// After sign verification it only logs the command, message and sign concatenated, and
        /// returns false in both outcomes.
        /// </summary>
        bool IPC.ISync.PushMessageCommand(int command, string message, string sign)
        {
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("PushMessageCommand sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "PushMessageCommand sign verify fail", null);
                return false;
            }
            LogHelper.WriteDebugLog("PushMessageCommand 是否被调用:" + command + message + sign);
            return false;
        }

        /// <summary>
        /// Same as PushMessageCommand, but it logs the list's Count instead of its contents.
        /// </summary>
        bool IPC.ISync.PushMessageListCommand(int command, List<string> messageList, string sign)
        {
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("PushMessageCommand sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "PushMessageCommand sign verify fail", null);
                return false;
            }
            LogHelper.WriteDebugLog("PushMessageListCommand 是否被调用:" + command + messageList.Count + sign);
            return false;
        }

        /// <summary>
        /// Lets another process push state flags into ShareData or trigger resets. It returns true
        /// for the handled commands 2, 3, 7, 8 and 9, and false for a failed sign or any other
        /// command.
        /// </summary>
        bool IPC.ISync.PushStatusCommand(int command, bool status, string sign)
        {
            var result = false;
            if (!VerifySign(sign))
            {
                LogHelper.WriteErrorLog("PushStatusCommand sign verify fail");
                BiLogManager.Instance.OperateLog(UpLogType.ErrorLog, "PushStatusCommand sign verify fail", null);
                return result;
            }
            // Commands 2 and 3 copy status directly into the transfer and sync flags. Command 9
            // does the same for shell registration.
            switch (command)
            {
                case 2:
                    ShareData.IsDriveTransfering = status;
                    LogHelper.WriteDebugLog("Drive Transfer Status:" + status);
                    result = true;
                    break;
                case 3:
                    ShareData.IsDriveSyncing = status;
                    LogHelper.WriteDebugLog("Drive Sync Status:" + status);
                    result = true;
                    break;
                case 7:
                    // Only a true status rebuilds the client: ResetClient runs first so that
                    // GetInstance then returns a new client to connect. Errors are logged and the
                    // result is still true.
                    if (status)
                    {
                        try
                        {
                            IPCClient.ResetClient();
                            IPCClient.GetInstance().StartConnectAndListen();
                        }
                        catch (Exception Xcpt)
                        {
                            LogHelper.WriteErrorLog(Xcpt.Message);
                        }
                    }
                    result = true;
                    break;
                case 8:
                    if (status)
                    {
                        // Work for a true status runs on a pool task: it waits 3000 ms, then calls
                        // MonitorReset(true) and then StopSyncMonitor, in that order. The IPC call
                        // returns before any of it happens.
                        var handle = Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(3000);
                            MonitorHelper.Instance.MonitorReset(true);
                            MonitorHelper.Instance.StopSyncMonitor();
                        });
                    }
                    else
                    {
                        result = true;
                    }
                    // Result ends as true for both values of status, so the else branch above does
                    // not change the outcome.
                    result = true;
                    break;
                case 9:
                    ShareData.isRegisteredWithShell = status;
                    result = true;
                    break;
                default:
                    break;
            }

            return result;

        }
    }

    /// <summary>
    /// Thrift calls GetProcessor for each accepted connection. Each call gets a separate
    /// IPC.Processor and a new IPCServer behind it.
    /// </summary>
    public class IPCProcessorFactory : TProcessorFactory
    {
        /// <summary>
        /// The server argument is optional and unused here. Only open transports are recorded in
        /// the shared list.
        /// </summary>
        public TProcessor GetProcessor(TTransport trans, TServer server = null)
        {
            if (trans.IsOpen)
            {
                // Every open transport handed to the factory is appended here, and the ones closed
                // since are dropped. The list is shared across pool threads, so it is locked.
                lock (IPCServer.TransportCollection)
                {
                    IPCServer.TransportCollection.RemoveAll(t => !t.IsOpen);
                    IPCServer.TransportCollection.Add(trans);
                }
            }
            // A new handler object per connection means handler instance state is never shared.
            // Everything shared goes through static ShareData or the static fields of IPCServer.
            return new IPC.Processor(new IPCServer());
        }
    }
}
