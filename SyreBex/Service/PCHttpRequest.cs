/*
 * Sends one interface call and turns the reply into T, with a trace id, retries and at most one AT
 * refresh. HttpRequest runs the attempt loop, rebuilding Headers before each attempt. Send builds
 * the URL and body through the overridable GetUrl and GetContent, sends the request and records
 * StatusCode. CheckAT and CheckResponseForRetry read StatusCode to decide whether to refresh and
 * resend, stop, or retry. Headers, StatusCode, TraceId, the current request and the cancel flag
 * live on the instance, so concurrent calls on one instance would share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 客户端接口请求：地址为基地址加请求类别上的接口地址（或调用方给出的 query），请求体按 JSON 发送，
    /// 应答反序列化为 T。AT 失效(401)时用 RT 换新 AT 后重发；没有应答或服务端出错时按 RetryCount 重试
    /// </summary>
    public class PCHttpRequest<T>
    {
        protected string BaseUrl;

        /// <summary>
        /// 最近一次应答的 HTTP 状态码，没有应答时为 -1
        /// </summary>
        protected int StatusCode;

        /// <summary>
        /// 正在发送的请求，CancelRequest 中止它
        /// </summary>
        private HttpWebRequest currentRequest;

        /// <summary>
        /// Once CancelRequest sets this it is never cleared, so no later HttpRequest on this
        /// instance sends anything.
        /// </summary>
        private bool canceled;

        public PCHttpRequest(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// 本次请求的头，由 SetHeaders 填写
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Set at the start of each HttpRequest and sent as x-hw-trace-id unless the headers
        /// already carry one.
        /// </summary>
        public string TraceId { get; private set; }

        /// <summary>
        /// 填写请求头：设备与品牌头。Authorization 与 x-hw-trace-id 若子类没有设置，发送前补上
        /// </summary>
        public virtual void SetHeaders()
        {
            // Clearing first drops the previous attempt's Authorization, so an attempt after an AT
            // refresh sends the new value.
            Headers.Clear();
            foreach (var item in HttpsHeader.DefaultHeaders)
            {
                Headers.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 中止正在发送的请求，并不再重试
        /// </summary>
        public void CancelRequest()
        {
            canceled = true;
            HttpWebRequest request = currentRequest;
            if (request != null)
            {
                request.Abort();
            }
        }

        public T HttpRequest(Enum requestType, string method, object body, ErrorModel errorModel = null, Dictionary<string, string> headers = null, string query = null)
        {
            TraceId = InterfaceTraceID.CreateTraceID(requestType);
            if (errorModel != null)
            {
                errorModel.TraceId = TraceId;
            }
            // Upper-casing lets callers pass "get" or "Post", since subclasses compare against
            // "GET" and "POST".
            method = method.ToUpperInvariant();
            int retryCount = ShareData.PcclientProperties != null ? ShareData.PcclientProperties.RetryCount : 3;
            bool atRefreshed = false;
            T response = default(T);
            // retryCount counts extra attempts. With 3, the loop sends at most 4 times, and the
            // resend after an AT refresh uses up one of them.
            for (int i = 0; i <= retryCount && !canceled; i++)
            {
                SetHeaders();
                if (headers != null)
                {
                    foreach (var item in headers)
                    {
                        // Caller headers are applied after the defaults, so they replace any
                        // default with the same name, including Authorization.
                        Headers[item.Key] = item.Value;
                    }
                }
                response = Send(requestType, method, body, query, errorModel);
                if (!CheckAT(response))
                {
                    // AT 失效：只换一次新 AT 重发，换不到则放弃
                    if (atRefreshed || !DataTimingCheck.ATCheckAndUpdate(DateTime.MaxValue))
                    {
                        return default(T);
                    }
                    // continue skips the retry check. A second 401 after the refresh returns
                    // default(T) instead of looping.
                    atRefreshed = true;
                    continue;
                }
                if (CheckResponseForRetry(response))
                {
                    break;
                }
            }
            return response;
        }

        /// <summary>
        /// 请求地址：调用方给出 query 时为基地址 + query，否则为基地址 + 请求类别上的接口地址
        /// </summary>
        protected virtual string GetUrl(Enum requestType, string method, object body, string query)
        {
            if (query != null)
            {
                // A non-null query, even an empty one, replaces the interface address entirely.
                return BaseUrl + query;
            }
            InterfaceDescriptionType address = AttributesHelper<InterfaceDescriptionType>.GetCommonType(requestType);
            // A request type without an InterfaceDescriptionType attribute goes to the bare base
            // address.
            return BaseUrl + (address == null ? string.Empty : address.InterfaceAddress);
        }

        /// <summary>
        /// 请求体：字符串原样发送，其它对象序列化为 JSON；没有请求体时为 null
        /// </summary>
        protected virtual string GetContent(string method, object body)
        {
            if (body == null)
            {
                return null;
            }
            // A string body is treated as already serialized, so it is not JSON-quoted a second
            // time.
            return body as string ?? JsonConvert.SerializeObject(body);
        }

        /// <summary>
        /// 应答是否表明 AT 有效：401 表示 AT 已失效
        /// </summary>
        protected virtual bool CheckAT(T response)
        {
            return StatusCode != 401;
        }

        /// <summary>
        /// 应答是否可用（不必重试）：只有没有应答(-1)或服务端出错(5xx)时重试
        /// </summary>
        protected virtual bool CheckResponseForRetry(T response)
        {
            // Example: a 404 with an empty reply returns true and stops; a 503 or -1 returns false
            // and triggers a retry.
            return response != null || (StatusCode > 0 && StatusCode < 500);
        }

        private T Send(Enum requestType, string method, object body, string query, ErrorModel errorModel)
        {
            string interfaceName = requestType.GetType().Name + "." + requestType;
            try
            {
                string content = GetContent(method, body);
                HttpWebRequest request = WebRequest.CreateHttp(GetUrl(requestType, method, body, query));
                currentRequest = request;
                request.Method = method;
                request.Timeout = 30000;
                if (!Headers.ContainsKey("Authorization"))
                {
                    Headers.Add("Authorization", "Bearer " + (ShareData.UserInfo == null ? string.Empty : ShareData.UserInfo.AT));
                }
                if (!Headers.ContainsKey("x-hw-trace-id"))
                {
                    Headers.Add("x-hw-trace-id", TraceId);
                }
                foreach (var item in Headers)
                {
                    if (item.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.ContentType = item.Value;
                    }
                    else
                    {
                        request.Headers[item.Key] = item.Value;
                    }
                }

                byte[] data = null;
                if (content != null)
                {
                    data = Encoding.UTF8.GetBytes(content);
                    // The JSON content type is only a default; a Content-Type from Headers, such
                    // as NSPPCRequest's form type, takes precedence.
                    if (request.ContentType == null)
                    {
                        request.ContentType = "application/json;charset=UTF-8";
                    }
                    // ContentLength has to be set before GetRequestStream, and the body is written
                    // before the reply is read.
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }

                string responseText = PCHttpResponse.GetResponseString(interfaceName, request, TraceId, out StatusCode, data);
                // Empty text means a non-2xx status, no response, or an empty 2xx body; all of
                // these give default(T).
                if (string.IsNullOrEmpty(responseText))
                {
                    if (errorModel != null)
                    {
                        errorModel.ErrorMsg = "status:" + StatusCode;
                    }
                    return default(T);
                }
                // A body that is not valid JSON for T throws and lands in the catch below.
                return JsonConvert.DeserializeObject<T>(responseText);
            }
            catch (Exception ex)
            {
                // Any exception counts as no response, so CheckResponseForRetry asks for another
                // attempt.
                StatusCode = -1;
                LogHelper.WriteErrorLog($"[{interfaceName}] traceId:{TraceId} {ex.Message}");
                if (errorModel != null)
                {
                    errorModel.ErrorMsg = ex.Message;
                }
                return default(T);
            }
        }
    }
}
