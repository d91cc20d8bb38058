/*
 * Sends one feedback call per instance: either an image attachment or the problem report,
 * depending on IsAnnex. Both branches build a POST with a 30-second timeout and write the whole
 * body at once. The attachment branch reads the image file into memory, and the report branch
 * serializes the properties as JSON. The request, its data and a trace id are then handed to
 * PCHttpResponse.GetResponseString with a log tag naming the branch.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Model;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 问题反馈服务请求。IsAnnex 为 true 时上传一张图片（fileSimpleInfo）取得附件 id，应答为 ProblemAnnexFeedbackModel；
    /// 为 false 时提交反馈内容（问题、联系方式、机型、国家码、附件 id、日志压缩包），应答为 ProblemNewFeedbackModel。
    /// 只有 2xx 应答返回应答文本，否则返回空串；图片已不存在时不发请求，返回空串（该图片被跳过）
    /// </summary>
    public class FeedBackAnnexRequest : AHttpRequest
    {
        private const string AttachmentPath = "/feedback/v1/attachments";
        private const string ProblemPath = "/feedback/v1/problems";

        public FeedBackAnnexRequest(string baseUri) : base(baseUri)
        {
        }

        /// <summary>
        /// true：上传图片附件；false：提交反馈内容
        /// </summary>
        public bool IsAnnex { get; set; }

        /// <summary>
        /// 附件图片
        /// </summary>
        public FileSimpleInfo fileSimpleInfo { get; set; }

        /// <summary>
        /// 已上传的日志压缩包文件名
        /// </summary>
        public string logPath { get; set; }

        /// <summary>
        /// 已上传的日志压缩包及其地址
        /// </summary>
        public List<LogZipBean> uploadUrls { get; set; } = new List<LogZipBean>();

        /// <summary>
        /// 机型（操作系统版本）
        /// </summary>
        public string ModelCode { get; set; }

        public string CountryCode { get; set; }

        public string Question { get; set; }

        public string QusetionContactInformation { get; set; }

        /// <summary>
        /// 附件 id
        /// </summary>
        public List<string> attendId { get; set; } = new List<string>();

        public override string GetResponse()
        {
            HttpWebRequest request;
            byte[] data;
            if (IsAnnex)
            {
                // The existence check runs before any request is created, so a missing image costs
                // no network call.
                if (!File.Exists(fileSimpleInfo.filePath))
                {
                    LogHelper.WriteErrorLog("[FeedBackAnnexRequest] picture not found:" + fileSimpleInfo.filePath);
                    return string.Empty;
                }
                // The file name travels URL-encoded in the query string, while the body is the raw
                // file bytes.
                request = WebRequest.CreateHttp(_baseUri + AttachmentPath + "?fileName=" + EncoderHelper.UrlEncode(fileSimpleInfo.fileName));
                request.ContentType = "application/octet-stream";
                data = File.ReadAllBytes(fileSimpleInfo.filePath);
            }
            else
            {
                request = WebRequest.CreateHttp(_baseUri + ProblemPath);
                request.ContentType = "application/json;charset=UTF-8";
                // The anonymous property names become the JSON keys; for example
                // QusetionContactInformation is sent as contact and attendId as attachIds.
                data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
                {
                    question = Question,
                    contact = QusetionContactInformation,
                    modelCode = ModelCode,
                    countryCode = CountryCode,
                    attachIds = attendId,
                    logPath = logPath,
                    logs = uploadUrls
                }));
            }
            request.Method = "POST";
            request.Timeout = 30000;
            // The whole body is buffered before the stream opens, so ContentLength is known
            // exactly, such as the image's byte count.
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            int statusCode;
            // Both branches use the ProblemFeedbackCommit trace id; only the log tag tells them
            // apart.
            return PCHttpResponse.GetResponseString("FeedBackAnnexRequest" + (IsAnnex ? ".Annex" : ".Problem"), request, TraceIdHelper.GetTraceId(UpLogType.ProblemFeedbackCommit), out statusCode, data);
        }
    }
}
