/*
 * Uploads one log archive in a single HTTP request to an address taken from the upload-info reply.
 * The constructor only stores the reply, the file description and the storage host. GetResponse
 * then finds the matching reply entry and reads the whole file into memory. It applies that
 * entry's method and headers, writes the bytes, and reduces the outcome to a short status string.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using SyreBex.Common.Enum;
using SyreBex.Model;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.FeedBackLogRequest
{
    /// <summary>
    /// 把日志压缩包上传到取上传地址时得到的地址，使用该地址给出的方法和请求头。上传成功（2xx）时应答为 "OK"，
    /// 否则为 "status:" 加 HTTP 状态码（没有应答时为 -1）
    /// </summary>
    public class FeedBackUploadLogRequest : AHttpRequest
    {
        private readonly GetUploadInfo _uploadInfo;
        private readonly FileSimpleInfo _fileSimpleInfo;

        /// <summary>
        /// 日志存放的对象存储主机，记入网络日志
        /// </summary>
        private readonly string _storageHost;

        public FeedBackUploadLogRequest(string uploadUrl, GetUploadInfo uploadInfo, FileSimpleInfo fileSimpleInfo, string storageHost) : base(uploadUrl)
        {
            _uploadInfo = uploadInfo;
            _fileSimpleInfo = fileSimpleInfo;
            _storageHost = storageHost;
        }

        public override string GetResponse()
        {
            // First throws InvalidOperationException when no entry's uploadUrl equals _baseUri, so
            // the reply must list this request's own address.
            GetUploadInfo.UploadInfo info = _uploadInfo.uploadInfoList.First(u => u.uploadUrl == _baseUri);
            byte[] data = File.ReadAllBytes(_fileSimpleInfo.filePath);
            HttpWebRequest request = WebRequest.CreateHttp(_baseUri);
            request.Method = string.IsNullOrEmpty(info.method) ? "PUT" : info.method;
            // 300000 ms is a five-minute timeout.
            request.Timeout = 300000;
            if (info.headers != null)
            {
                foreach (var header in info.headers)
                {
                    // Content-Type is a restricted header on HttpWebRequest, so it has to be set
                    // through the ContentType property rather than through Headers.
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.ContentType = header.Value;
                    }
                    else
                    {
                        request.Headers[header.Key] = header.Value;
                    }
                }
            }
            // ContentLength has to be set before GetRequestStream is opened.
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            int statusCode;
            PCHttpResponse.GetResponseString("FeedBackUploadLog:" + _storageHost, request, TraceIdHelper.GetTraceId(UpLogType.ProblemFeedbackCommit), out statusCode, data);
            // Example: 200 or 204 gives "OK", 403 gives "status:403", and no response at all gives
            // "status:-1".
            return statusCode >= 200 && statusCode < 300 ? "OK" : "status:" + statusCode;
        }
    }
}
