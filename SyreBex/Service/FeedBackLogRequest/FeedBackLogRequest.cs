/*
 * Performs one step of the log upload per instance, chosen by the request type given at
 * construction. GetResponse builds a JSON body for getUploadInfo and uploadSuccess, sends POST
 * when there is a body and GET otherwise, and adds the access token header when one is given. It
 * then passes the request to PCHttpResponse.GetResponseString.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SyreBex.Model;

namespace SyreBex.Service.FeedBackLogRequest
{
    /// <summary>
    /// 问题反馈日志上传的服务请求：取上传域名（GET）、取上传地址（POST 文件名与大小）、通知上传成功（POST 文件唯一标识）。
    /// 后两步携带取上传域名时得到的 accessToken；只有 2xx 应答返回应答文本，否则返回空串
    /// </summary>
    public class FeedBackLogRequest : AHttpRequest
    {
        private readonly string _accessToken;
        private readonly FeedBackLogRequestType.FeedBackLogRequestEnum _requestType;
        private readonly GetUploadInfo _uploadInfo;

        /// <summary>
        /// 要上传的文件
        /// </summary>
        public FileSimpleInfo fileSimpleInfo { get; set; }

        public FeedBackLogRequest(string url, string accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum requestType, GetUploadInfo uploadInfo, FileSimpleInfo fileSimpleInfo) : base(url)
        {
            _accessToken = accessToken;
            _requestType = requestType;
            _uploadInfo = uploadInfo;
            this.fileSimpleInfo = fileSimpleInfo;
        }

        public override string GetResponse()
        {
            string content = null;
            switch (_requestType)
            {
                case FeedBackLogRequestType.FeedBackLogRequestEnum.getUploadInfo:
                    // The size comes from the file on disk, so the file must exist when this step
                    // runs, or FileInfo.Length throws.
                    content = JsonConvert.SerializeObject(new { fileName = fileSimpleInfo.fileName, fileSize = new FileInfo(fileSimpleInfo.filePath).Length });
                    break;
                case FeedBackLogRequestType.FeedBackLogRequestEnum.uploadSuccess:
                    content = JsonConvert.SerializeObject(new { fileUniqueFlag = _uploadInfo.fileUniqueFlag });
                    break;
            }

            HttpWebRequest request = WebRequest.CreateHttp(_baseUri);
            // Request types without a case above leave content null and go out as GET with no
            // body.
            request.Method = content == null ? "GET" : "POST";
            request.Timeout = 30000;
            // A null or empty token sends no accessToken header at all, rather than an empty one.
            if (!string.IsNullOrEmpty(_accessToken))
            {
                request.Headers["accessToken"] = _accessToken;
            }
            byte[] data = null;
            if (content != null)
            {
                data = Encoding.UTF8.GetBytes(content);
                request.ContentType = "application/json;charset=UTF-8";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            int statusCode;
            return PCHttpResponse.GetResponseString("FeedBackLogRequest." + _requestType, request, InterfaceTraceID.CreateTraceID(_requestType), out statusCode, data);
        }
    }
}
