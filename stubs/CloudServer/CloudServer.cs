// A small working replacement for the cloud service's servers, for running and testing the client on
// one machine: a single HttpListener on a loopback port that serves the endpoints the client calls
// (sign-in stand-in and token refresh, client properties, user space, billing that answers unpaid,
// agreements query and sign, OM configs, the network probe, the log server lookup and the operation/BI
// log collectors).
// Each endpoint answers from the in-memory ServerState, which tests can prepare and inspect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string OmConfigPath = "/configserver/v1/hicloud/configs/";

        private HttpListener listener;

        public ServerState State { get; } = new ServerState();

        /// <summary>
        /// http://127.0.0.1:port, without a trailing slash: the value to give every service address.
        /// </summary>
        public string BaseAddress { get; private set; }

        public void Start(int port)
        {
            BaseAddress = "http://127.0.0.1:" + port;
            State.ClientProperties["CheckNetUrl"] = BaseAddress + "/checknet";
            listener = new HttpListener();
            listener.Prefixes.Add(BaseAddress + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "CloudServer" }.Start();
            StartLogCollector();
        }

        public void Stop()
        {
            listener.Close();
            collectorListener.Stop();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            State.AddRequest(request.HttpMethod + " " + path);
            try
            {
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                string nspService = request.QueryString["nsp_svc"];
                if (nspService == "as.user.query")
                {
                    QueryAgreements(context);
                }
                else if (nspService == "as.user.sign")
                {
                    SignAgreements(context);
                }
                else if (path.StartsWith(OmConfigPath))
                {
                    GetOmConfig(context, Uri.UnescapeDataString(path.Substring(OmConfigPath.Length)));
                }
                else
                {
                    switch (path)
                    {
                        case "/pcclient/getAccessTokenByCode":
                            SignIn(context, body);
                            break;
                        case "/pcclient/refreshtoken":
                            RefreshToken(context, body);
                            break;
                        case "/pcclient/getproperties":
                            GetProperties(context);
                            break;
                        case "/checknet":
                            // The client's network probe (CheckNetUrl): reaching the server is the answer.
                            Reply(context, 200, new { });
                            break;
                        case "/pcclient/queryuserspace":
                            QueryUserSpace(context);
                            break;
                        case "/pcclient/queryDownloadTask":
                            QueryDownloadTask(context, body);
                            break;
                        case "/cloudpay/user":
                            Billing(context, body);
                            break;
                        case "/contact/exportContacts":
                            ExportContacts(context);
                            break;
                        case "/getServerInfo":
                            GetServerInfo(context, body);
                            break;
                        case "/common/hmshioperqrt":
                        case "/common/hmshimaintqrt":
                            CollectLogs(context, path.Substring("/common/".Length), body);
                            break;
                        default:
                            if (!HandleUserStatus(context, path, body) && !HandleCloudPhoto(context, path, body) && !HandleUpdate(context, path, body) && !HandleFeedback(context, path, body) && !HandleDrive(context, path, body) && !HandleLogin(context, path, body))
                            {
                                Reply(context, 404, new { error = "no such endpoint: " + path });
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(request.HttpMethod + " " + path + ": " + ex);
                try
                {
                    Reply(context, 500, new { error = ex.Message });
                }
                catch (Exception)
                {
                    // the reply was already under way
                }
            }
        }

        /// <summary>
        /// Sign-in stand-in: the code (query or body field "code") names the user.
        /// </summary>
        private void SignIn(HttpListenerContext context, byte[] body)
        {
            string code = context.Request.QueryString["code"] ?? (string)ReadJson(body)["code"];
            if (string.IsNullOrEmpty(code))
            {
                Reply(context, 400, new { error = "code missing" });
                return;
            }
            Account account = State.SignIn(code);
            Reply(context, 200, new { token = account.AccessToken, expiresIn = (int)ServerState.AccessTokenLifetime.TotalSeconds, refreshToken = account.RefreshToken, userId = account.UserId });
        }

        private void RefreshToken(HttpListenerContext context, byte[] body)
        {
            Account account = State.Refresh((string)ReadJson(body)["refreshToken"]);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid refresh token" });
                return;
            }
            Reply(context, 200, new { token = account.AccessToken, expiresIn = (int)ServerState.AccessTokenLifetime.TotalSeconds });
        }

        /// <summary>
        /// The client properties, with the signed-in user's HMAC key when the request carries a valid token;
        /// a token the server does not hold is refused, as by the other endpoints.
        /// </summary>
        private void GetProperties(HttpListenerContext context)
        {
            var properties = new Dictionary<string, object>(State.ClientProperties);
            Account account = BearerAccount(context);
            if (account != null)
            {
                properties["G_HMAC_MK1_KEY"] = account.HmacKey;
            }
            else if ((context.Request.Headers["Authorization"] ?? string.Empty).Replace("Bearer", string.Empty).Trim().Length > 0)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            Reply(context, 200, properties);
        }

        private void QueryUserSpace(HttpListenerContext context)
        {
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            Reply(context, 200, new { allStorage = account.Quota, usedSpace = UsedSpaceOf(account) });
        }

        /// <summary>
        /// Billing answers unpaid: the only package is the free base space, and there are no orders.
        /// </summary>
        private void Billing(HttpListenerContext context, byte[] body)
        {
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            switch ((string)ReadJson(body)["cmd"])
            {
                case "getUserPackage":
                    Reply(context, 200, new { resultCode = 0, isAutoPay = 0, effectivePackage = new { id = "free", productName = "free", productType = 0, capacity = account.Quota, baseCapacity = account.Quota } });
                    break;
                case "queryOrderPage":
                    Reply(context, 200, new { resultCode = 0, Orders = new object[0] });
                    break;
                case "queryUserSpace":
                    QueryServiceSpace(context, account);
                    break;
                default:
                    Reply(context, 200, new { resultCode = 1, resultDesc = "unknown cmd" });
                    break;
            }
        }

        /// <summary>
        /// Agreement status of the requested types: needSign while the signed version is older than the latest.
        /// </summary>
        private void QueryAgreements(HttpListenerContext context)
        {
            Account account = State.FindByAccessToken(context.Request.QueryString["access_token"]);
            if (account == null)
            {
                Reply(context, 200, new { errorCode = "401", errorMessage = "access token invalid" });
                return;
            }
            JObject query = JObject.Parse(context.Request.QueryString["request"]);
            var signInfo = new List<object>();
            foreach (JToken item in query["agrInfo"])
            {
                int type = (int)item["agrType"];
                int latest;
                if (!State.AgreementVersions.TryGetValue(type, out latest))
                {
                    continue;
                }
                int signed;
                bool hasSigned = account.SignedAgreements.TryGetValue(type, out signed);
                signInfo.Add(new
                {
                    agrType = type.ToString(),
                    country = (string)item["country"],
                    version = hasSigned ? signed.ToString() : null,
                    latestVersion = latest,
                    isAgree = hasSigned ? "true" : null,
                    needSign = !hasSigned || signed < latest
                });
            }
            Reply(context, 200, new { errorCode = "0", signInfo });
        }

        private void SignAgreements(HttpListenerContext context)
        {
            Account account = State.FindByAccessToken(context.Request.QueryString["access_token"]);
            if (account == null)
            {
                Reply(context, 200, new { errorCode = "401", errorMessage = "access token invalid" });
                return;
            }
            JObject sign = JObject.Parse(context.Request.QueryString["request"]);
            IEnumerable<int> agreed = sign["signInfo"].Where(s => (bool)s["isAgree"]).Select(s => (int)s["agrType"]);
            if (!State.Sign(account, agreed))
            {
                Reply(context, 200, new { errorCode = "400", errorMessage = "unknown agreement type" });
                return;
            }
            Reply(context, 200, new { errorCode = "0" });
        }

        private void GetOmConfig(HttpListenerContext context, string key)
        {
            string value;
            if (!State.OmConfigs.TryGetValue(key, out value))
            {
                Reply(context, 404, new { error = "no config " + key });
                return;
            }
            Reply(context, 200, JToken.Parse(value));
        }

        /// <summary>
        /// Names the log server (this one) for a country (isoCode).
        /// </summary>
        private void GetServerInfo(HttpListenerContext context, byte[] body)
        {
            if (string.IsNullOrEmpty((string)ReadJson(body)["isoCode"]))
            {
                Reply(context, 200, new { resultcode = "1" });
                return;
            }
            Reply(context, 200, new { resultcode = "0", serverUrl = BaseAddress });
        }

        /// <summary>
        /// Takes a zlib-compressed {"header":...,"event":...} upload and keeps it.
        /// </summary>
        private void CollectLogs(HttpListenerContext context, string serviceId, byte[] body)
        {
            JObject upload;
            try
            {
                using (var reader = new StreamReader(new InflaterInputStream(new MemoryStream(body)), Encoding.UTF8))
                {
                    upload = JObject.Parse(reader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                Reply(context, 400, new { error = "body is not zlib-compressed JSON: " + ex.Message });
                return;
            }
            State.AddLogBatch(new LogBatch
            {
                ServiceId = serviceId,
                RequestId = context.Request.Headers["Request-Id"],
                Header = (JObject)upload["header"],
                Events = upload["event"]
            });
            Reply(context, 200, new { resultcode = "0" });
        }

        private Account BearerAccount(HttpListenerContext context)
        {
            string authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            return authorization.StartsWith("Bearer ") ? State.FindByAccessToken(authorization.Substring("Bearer ".Length)) : null;
        }

        private static JObject ReadJson(byte[] body)
        {
            return body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(body));
        }

        private static void Reply(HttpListenerContext context, int status, object value)
        {
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json;charset=UTF-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
