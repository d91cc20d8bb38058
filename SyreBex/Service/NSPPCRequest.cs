/*
 * Sends NSP service calls through the PCHttpRequest retry and AT-refresh loop and replaces only
 * how the URL and body are built. The service is chosen by an nsp_svc parameter derived from the
 * request type's name, and the request object becomes form fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyreBex.Model;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// NSP 接口请求：所有接口共用一个地址（InterfaceDescription.NspUrl），由 nsp_svc 参数区分；
    /// 参数（含 access_token）按表单编码，GET 时放在地址中，POST 时放在请求体中
    /// </summary>
    public class NSPPCRequest<T> : PCHttpRequest<T>
    {
        public NSPPCRequest() : base(InterfaceDescription.NspUrl)
        {
        }

        public T HttpRequest(NSPRequestType requestType, object body, ErrorModel errorModel)
        {
            return base.HttpRequest(requestType, "POST", body, errorModel);
        }

        protected override string GetUrl(Enum requestType, string method, object body, string query)
        {
            // For a request type named ListFiles this gives BaseUrl?nsp_svc=nsp.vfs.listfiles; the
            // query argument is ignored here.
            string url = BaseUrl + "?nsp_svc=" + EncoderHelper.UrlEncode(GetServiceName(requestType));
            if (method == "GET" && body != null)
            {
                url += "&" + ToForm(body);
            }
            return url;
        }

        protected override string GetContent(string method, object body)
        {
            if (method == "GET" || body == null)
            {
                return null;
            }
            // GetContent runs at the start of Send, after SetHeaders has run, so this entry
            // reaches the request and keeps Send from applying its JSON default.
            Headers["Content-Type"] = "application/x-www-form-urlencoded;charset=UTF-8";
            return ToForm(body);
        }

        /// <summary>
        /// nsp_svc 的值：nsp.vfs. 加请求类别名（小写）
        /// </summary>
        private static string GetServiceName(Enum requestType)
        {
            return "nsp.vfs." + requestType.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// 请求对象的每个字段一个参数：字符串原样，其它值为 JSON
        /// </summary>
        private static string ToForm(object body)
        {
            List<string> pairs = new List<string>();
            // The body must serialize to a JSON object. Anything else makes FromObject throw, and
            // Send turns that into a failed attempt.
            foreach (JProperty property in JObject.FromObject(body).Properties())
            {
                // Example: fields a = "x", n = 2 and ids = [1,2] give a=x, n=2 and ids=[1,2]
                // before encoding; a null field becomes the text null.
                string value = property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Formatting.None);
                pairs.Add(EncoderHelper.UrlEncode(property.Name) + "=" + EncoderHelper.UrlEncode(value));
            }
            return string.Join("&", pairs);
        }
    }
}
