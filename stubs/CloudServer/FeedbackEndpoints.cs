// The problem feedback endpoints of the server: the log collector (upload domain and token, upload
// address, the upload itself stored as received, the success report), picture attachments, and the
// feedback text, which refers to the attachments and the uploaded log zip. The client reaches the
// collector's upload address and success report over https at the domain the server names: they are
// served over TLS on a port of their own, with a self-signed certificate made at its first use (the
// stand-alone server makes it when it starts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string LogUploadPath = "/feedback/v1/logs/";
        private const string AttachmentPath = "/feedback/v1/attachments";
        private const string ProblemPath = "/feedback/v1/problems";

        private readonly object feedbackSync = new object();
        private readonly HashSet<string> logTokens = new HashSet<string>();
        private readonly Dictionary<string, LogUpload> logUploads = new Dictionary<string, LogUpload>();
        private readonly Dictionary<string, byte[]> attachments = new Dictionary<string, byte[]>();
        private readonly List<ReceivedFeedback> feedbacks = new List<ReceivedFeedback>();
        private readonly Lazy<X509Certificate2> collectorCertificate = new Lazy<X509Certificate2>(() => SelfSignedCertificate.Create("127.0.0.1"));
        private TcpListener collectorListener;

        /// <summary>
        /// The certificate the log collector serves over TLS: a client reaches it once it trusts this.
        /// Made at its first use (the stand-alone server writes it out as it starts), as the key takes
        /// a while to generate.
        /// </summary>
        public X509Certificate2 LogCollectorCertificate
        {
            get { return collectorCertificate.Value; }
        }

        /// <summary>
        /// 127.0.0.1:port of the log collector's TLS side, the domain /v2/getServerDomain names.
        /// </summary>
        public string LogCollectorDomain { get; private set; }

        /// <summary>
        /// The feedbacks received so far, oldest first.
        /// </summary>
        public List<ReceivedFeedback> GetFeedbacks()
        {
            lock (feedbackSync)
            {
                return feedbacks.ToList();
            }
        }

        /// <summary>
        /// The bytes put to a log upload address as received, or null when nothing arrived there.
        /// </summary>
        public byte[] GetUploadedLog(string uploadUrl)
        {
            lock (feedbackSync)
            {
                LogUpload upload;
                return logUploads.TryGetValue(uploadUrl.Substring(uploadUrl.LastIndexOf('/') + 1), out upload) ? upload.Content : null;
            }
        }

        /// <summary>
        /// Answers a feedback request; false for any other path.
        /// </summary>
        private bool HandleFeedback(HttpListenerContext context, string path, byte[] body)
        {
            switch (path)
            {
                case "/v2/getServerDomain":
                    GetLogServerDomain(context);
                    return true;
                case AttachmentPath:
                    AddAttachment(context, body);
                    return true;
                case ProblemPath:
                    AddFeedback(context, body);
                    return true;
            }
            if (path.StartsWith(LogUploadPath))
            {
                PutLog(context, path.Substring(LogUploadPath.Length), body);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Names the log upload domain (the collector's TLS side) and issues the token the next calls carry.
        /// </summary>
        private void GetLogServerDomain(HttpListenerContext context)
        {
            string token = "fb" + Guid.NewGuid().ToString("N");
            lock (feedbackSync)
            {
                logTokens.Add(token);
            }
            Reply(context, 200, new { serverDomain = LogCollectorDomain, accessToken = token });
        }

        private bool HasLogToken(string accessToken)
        {
            lock (feedbackSync)
            {
                return logTokens.Contains(accessToken ?? string.Empty);
            }
        }

        /// <summary>
        /// Listens for the collector's TLS side on a free loopback port.
        /// </summary>
        private void StartLogCollector()
        {
            collectorListener = new TcpListener(IPAddress.Loopback, 0);
            collectorListener.Start();
            LogCollectorDomain = "127.0.0.1:" + ((IPEndPoint)collectorListener.LocalEndpoint).Port;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = collectorListener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => ServeLogCollector(client));
                }
            }) { IsBackground = true, Name = "LogCollector" }.Start();
        }

        /// <summary>
        /// One https request to the collector: the TLS handshake, an HTTP/1.1 request (its head and a
        /// Content-Length body) and the answer, after which the connection closes.
        /// </summary>
        private void ServeLogCollector(TcpClient client)
        {
            try
            {
                using (client)
                using (var tls = new SslStream(client.GetStream()))
                {
                    tls.AuthenticateAsServer(LogCollectorCertificate, false, SslProtocols.Tls12, false);
                    string[] requestLine = ReadLine(tls).Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(tls); line.Length > 0; line = ReadLine(tls))
                    {
                        headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                    string value;
                    if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        Write(tls, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    var body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
                    for (int read = 0, n; read < body.Length; read += n)
                    {
                        if ((n = tls.Read(body, read, body.Length - read)) <= 0)
                        {
                            throw new EndOfStreamException();
                        }
                    }
                    string path = requestLine[1].Split('?')[0];
                    State.AddRequest(requestLine[0] + " " + path);
                    headers.TryGetValue("accessToken", out value);
                    int status;
                    object answer = path == "/v2/getUploadInfo" ? GetLogUploadInfo(value, body, out status)
                        : path == "/v2/notifyUploadSucc" ? NotifyLogUploaded(value, body, out status)
                        : NoEndpoint(path, out status);
                    byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                    Write(tls, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\nContent-Type: application/json;charset=UTF-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n"));
                    Write(tls, data);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("log collector: " + ex.Message);
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                line.Append((char)b);
            }
            return line.ToString().TrimEnd('\r');
        }

        private static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private static object NoEndpoint(string path, out int status)
        {
            status = 404;
            return new { error = "no such endpoint: " + path };
        }

        /// <summary>
        /// Hands out an upload address for the announced file (fileName, fileSize).
        /// </summary>
        private object GetLogUploadInfo(string accessToken, byte[] body, out int status)
        {
            if (!HasLogToken(accessToken))
            {
                status = 401;
                return new { error = "invalid access token" };
            }
            JObject file = ReadJson(body);
            var upload = new LogUpload { Id = Guid.NewGuid().ToString("N"), FileName = (string)file["fileName"], FileSize = (long?)file["fileSize"] ?? -1 };
            if (string.IsNullOrEmpty(upload.FileName) || upload.FileSize < 0)
            {
                status = 400;
                return new { error = "fileName and fileSize required" };
            }
            lock (feedbackSync)
            {
                logUploads.Add(upload.Id, upload);
            }
            status = 200;
            return new
            {
                fileUniqueFlag = upload.Id,
                uploadInfoList = new[]
                {
                    new { uploadUrl = BaseAddress + LogUploadPath + upload.Id, method = "PUT", headers = new Dictionary<string, string> { { "Content-Type", "application/zip" } } }
                }
            };
        }

        /// <summary>
        /// Stores the file put to an upload address as received; refuses an unknown address or a size
        /// other than announced.
        /// </summary>
        private void PutLog(HttpListenerContext context, string id, byte[] body)
        {
            lock (feedbackSync)
            {
                LogUpload upload;
                if (context.Request.HttpMethod != "PUT" || !logUploads.TryGetValue(id, out upload))
                {
                    Reply(context, 404, new { error = "no upload " + id });
                    return;
                }
                if (body.Length != upload.FileSize)
                {
                    Reply(context, 400, new { error = "size differs from announced" });
                    return;
                }
                upload.Content = body;
            }
            context.Response.StatusCode = 200;
            context.Response.Close();
        }

        /// <summary>
        /// Confirms an upload: reason "success" once the file has arrived.
        /// </summary>
        private object NotifyLogUploaded(string accessToken, byte[] body, out int status)
        {
            if (!HasLogToken(accessToken))
            {
                status = 401;
                return new { error = "invalid access token" };
            }
            string id = (string)ReadJson(body)["fileUniqueFlag"] ?? string.Empty;
            bool arrived;
            lock (feedbackSync)
            {
                LogUpload upload;
                arrived = logUploads.TryGetValue(id, out upload) && upload.Content != null;
            }
            status = 200;
            return new { reason = arrived ? "success" : "file not uploaded" };
        }

        /// <summary>
        /// Keeps a picture (the body) and answers its attachment id.
        /// </summary>
        private void AddAttachment(HttpListenerContext context, byte[] body)
        {
            if (body.Length == 0)
            {
                Reply(context, 200, new { responseCode = "400", responseDesc = "empty attachment" });
                return;
            }
            string id = Guid.NewGuid().ToString("N");
            lock (feedbackSync)
            {
                attachments.Add(id, body);
            }
            Reply(context, 200, new { responseCode = "200", responseDesc = "success", responseData = new { attachId = id } });
        }

        /// <summary>
        /// Records a feedback; one without a question, or naming an unknown attachment, is refused.
        /// </summary>
        private void AddFeedback(HttpListenerContext context, byte[] body)
        {
            JObject problem = ReadJson(body);
            var feedback = new ReceivedFeedback
            {
                Question = (string)problem["question"],
                Contact = (string)problem["contact"],
                ModelCode = (string)problem["modelCode"],
                CountryCode = (string)problem["countryCode"],
                LogPath = (string)problem["logPath"],
                AttachIds = problem["attachIds"]?.Select(a => (string)a).ToList() ?? new List<string>(),
                LogUrls = problem["logs"]?.Select(l => (string)l["url"]).ToList() ?? new List<string>()
            };
            if (string.IsNullOrWhiteSpace(feedback.Question))
            {
                Reply(context, 200, new { responseCode = "400", responseDesc = "question is empty" });
                return;
            }
            lock (feedbackSync)
            {
                if (feedback.AttachIds.Any(a => !attachments.ContainsKey(a)))
                {
                    Reply(context, 200, new { responseCode = "400", responseDesc = "unknown attachment" });
                    return;
                }
                feedback.ProblemId = (feedbacks.Count + 1).ToString();
                feedbacks.Add(feedback);
            }
            Reply(context, 200, new { responseCode = "200", responseDesc = "success", responseData = new { problemId = feedback.ProblemId } });
        }
    }
}
