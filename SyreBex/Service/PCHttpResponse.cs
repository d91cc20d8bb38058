/*
 * Performs the blocking send and reply read, returning the reply text and the status code. Error
 * statuses arrive as a WebException whose response body is logged rather than returned. Every call
 * ends by reporting link status and writing one network-log line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 读取接口应答
    /// </summary>
    public class PCHttpResponse
    {
        /// <summary>
        /// 发出请求并读取应答。statusCode 为 HTTP 状态码，没有应答（网络不通、超时）时为 -1。
        /// 只有 2xx 应答返回应答文本，其它应答返回空串（应答内容记入日志）。有无应答报给 CheckNetHelper（HTTP 链路状态）
        /// </summary>
        public static string GetResponseString(string interfaceName, HttpWebRequest request, string traceId, out int statusCode, byte[] postData = null)
        {
            // -1 stays in place whenever no response object is obtained, including after
            // exceptions that are not WebException.
            statusCode = -1;
            string result = string.Empty;
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    statusCode = (int)response.StatusCode;
                    result = ReadBody(response);
                }
            }
            catch (WebException ex)
            {
                // HttpWebRequest throws a WebException for error statuses such as 404 or 500, and
                // its Response still holds the status and body.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    statusCode = (int)response.StatusCode;
                    LogHelper.WriteErrorLog($"[{interfaceName}] traceId:{traceId} status:{statusCode} {ReadBody(response)}");
                    response.Close();
                }
                else
                {
                    LogHelper.WriteErrorLog($"[{interfaceName}] traceId:{traceId} {ex.Status}:{ex.Message}");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog($"[{interfaceName}] traceId:{traceId} {ex.Message}");
            }
            // Any status, even 500, counts as a working link; only -1 reports the link as down.
            CheckNetHelper.Instance.SetHttpStatus(statusCode != -1);
            // req is the sent body size in bytes and rsp the returned text length in characters,
            // which is 0 for any non-2xx reply.
            LogHelper.WriteNetLog($"[{interfaceName}] traceId:{traceId} status:{statusCode} req:{(postData == null ? 0 : postData.Length)} rsp:{result.Length} {watch.ElapsedMilliseconds}ms");
            return result;
        }

        private static string ReadBody(HttpWebResponse response)
        {
            // The body is always decoded as UTF-8, whatever charset the response declares.
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
