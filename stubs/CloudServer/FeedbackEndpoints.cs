// The problem feedback endpoints of the server: the log collector (upload domain and token, upload
// address, the upload itself stored as received, the success report), picture attachments, and the
// feedback text, which refers to the attachments and the uploaded log zip.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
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

        /// <summary>
        /// The largest log zip the collector takes, in bytes; a larger upload is refused.
        /// </summary>
        public long MaxLogSize { get; set; } = 50L * 1024 * 1024;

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
                case "/v2/getUploadInfo":
                    GetLogUploadInfo(context, body);
                    return true;
                case "/v2/notifyUploadSucc":
                    NotifyLogUploaded(context, body);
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
        /// Names the log upload domain (this server) and issues the token the next calls carry.
        /// </summary>
        private void GetLogServerDomain(HttpListenerContext context)
        {
            string token = "fb" + Guid.NewGuid().ToString("N");
            lock (feedbackSync)
            {
                logTokens.Add(token);
            }
            Reply(context, 200, new { serverDomain = new Uri(BaseAddress).Authority, accessToken = token });
        }

        private bool HasLogToken(HttpListenerContext context)
        {
            lock (feedbackSync)
            {
                return logTokens.Contains(context.Request.Headers["accessToken"] ?? string.Empty);
            }
        }

        /// <summary>
        /// Hands out an upload address for the announced file (fileName, fileSize).
        /// </summary>
        private void GetLogUploadInfo(HttpListenerContext context, byte[] body)
        {
            if (!HasLogToken(context))
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            JObject file = ReadJson(body);
            var upload = new LogUpload { Id = Guid.NewGuid().ToString("N"), FileName = (string)file["fileName"], FileSize = (long?)file["fileSize"] ?? -1 };
            if (string.IsNullOrEmpty(upload.FileName) || upload.FileSize < 0)
            {
                Reply(context, 400, new { error = "fileName and fileSize required" });
                return;
            }
            lock (feedbackSync)
            {
                logUploads.Add(upload.Id, upload);
            }
            Reply(context, 200, new
            {
                fileUniqueFlag = upload.Id,
                uploadInfoList = new[]
                {
                    new { uploadUrl = BaseAddress + LogUploadPath + upload.Id, method = "PUT", headers = new Dictionary<string, string> { { "Content-Type", "application/zip" } } }
                }
            });
        }

        /// <summary>
        /// Stores the file put to an upload address as received; refuses an unknown address, a size other
        /// than announced, or a file above MaxLogSize.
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
                if (body.Length > MaxLogSize)
                {
                    Reply(context, 413, new { error = "log too large" });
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
        private void NotifyLogUploaded(HttpListenerContext context, byte[] body)
        {
            if (!HasLogToken(context))
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            string id = (string)ReadJson(body)["fileUniqueFlag"] ?? string.Empty;
            bool arrived;
            lock (feedbackSync)
            {
                LogUpload upload;
                arrived = logUploads.TryGetValue(id, out upload) && upload.Content != null;
            }
            Reply(context, 200, new { reason = arrived ? "success" : "file not uploaded" });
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
