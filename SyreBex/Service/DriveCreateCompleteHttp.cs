/*
 * Sends one authenticated request to a fixed address and reports the status code and any error
 * body alongside the result. GetCreateCompleteResponse is the POST entry point, while the internal
 * static Send accepts any method and address. Send applies the default headers, then the bearer
 * token and trace id, and writes the body if there is one. Failures are logged and turned into an
 * empty result instead of an exception.
 */
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SyreBex.Service
{
    /// <summary>
    /// 向完整地址发送云盘请求并取回状态码：2xx 时返回应答，否则应答放在 errorResponse 中
    /// （例如 403 的出错原因 SAME_FILENAME_NOT_ALLOWED）
    /// </summary>
    public class DriveCreateCompleteHttp
    {
        private readonly string _url;

        public DriveCreateCompleteHttp(string url)
        {
            _url = url;
        }

        /// <summary>
        /// POST body；statusCode 为 HTTP 状态码，没有应答时为 -1
        /// </summary>
        public string GetCreateCompleteResponse(DriveRequestType requestType, string body, out int statusCode, out string errorResponse)
        {
            return Send(requestType, _url, "POST", body, out statusCode, out errorResponse);
        }

        /// <summary>
        /// 以 method 发送（body 为空时不带请求体）
        /// </summary>
        internal static string Send(Enum requestType, string url, string method, string body, out int statusCode, out string errorResponse)
        {
            // Defaults for when no response arrives at all, such as a timeout or a failed name
            // lookup: the caller then sees -1 and an empty error text.
            statusCode = -1;
            errorResponse = string.Empty;
            // Created before the try so every log line below carries the same trace id.
            string traceId = InterfaceTraceID.CreateTraceID(requestType);
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 30000;
                foreach (var item in HttpsHeader.DefaultHeaders)
                {
                    // Content-Type is a restricted header on HttpWebRequest and cannot be set
                    // through Headers, so it goes to the ContentType property.
                    if (item.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.ContentType = item.Value;
                    }
                    else
                    {
                        request.Headers[item.Key] = item.Value;
                    }
                }
                // Set after the defaults, so these values replace any default header with the same
                // name.
                request.Headers["Authorization"] = "Bearer " + ShareData.UserInfo.AT;
                request.Headers["x-hw-trace-id"] = traceId;
                if (!string.IsNullOrEmpty(body))
                {
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    // A body always forces the JSON content type, overriding any default
                    // Content-Type.
                    request.ContentType = "application/json;charset=UTF-8";
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    statusCode = (int)response.StatusCode;
                    return ReadBody(response);
                }
            }
            catch (WebException ex)
            {
                // A server error still carries a response: for example a 403 sets statusCode to
                // 403, puts its body in errorResponse and returns an empty string.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    statusCode = (int)response.StatusCode;
                    errorResponse = ReadBody(response);
                    response.Close();
                }
                LogHelper.WriteErrorLog("[" + requestType + "] traceId:" + traceId + " status:" + statusCode + " " + ex.Message + " " + errorResponse);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[" + requestType + "] traceId:" + traceId + " " + ex.Message);
            }
            return string.Empty;
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
