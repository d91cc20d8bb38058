/*
 * Fetches the account's user info with a GET request that carries the access token in the query
 * string, and returns the parsed GOpenUser or null.
 */
using System;
using System.Net;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 帐号服务：用 AT 取用户昵称、头像
    /// </summary>
    public class UIDInterface
    {
        private const string GetInfoService = "GOpen.User.getInfo";

        /// <summary>
        /// 取用户信息，失败返回 null
        /// </summary>
        public static GOpenUser GetUserInfo(string at)
        {
            // An empty token returns null without a request.
            if (string.IsNullOrEmpty(at))
            {
                return null;
            }
            try
            {
                // EscapeDataString percent-encodes the token, so characters such as '+' or '/' in
                // it don't break the query.
                string url = InterfaceDescription.GOpenUserUrl + "/rest.php?nsp_svc=" + GetInfoService + "&access_token=" + Uri.EscapeDataString(at);
                string traceId = InterfaceTraceID.CreateTraceID(PortalInferfaceType.GetProperties);
                HttpWebRequest request = WebRequest.CreateHttp(url);
                request.Method = "GET";
                request.Timeout = 30000;
                foreach (var item in HttpsHeader.DefaultHeaders)
                {
                    request.Headers[item.Key] = item.Value;
                }
                request.Headers["x-hw-trace-id"] = traceId;
                int statusCode;
                // The service name is passed to GetResponseString as the interface name; the
                // status code is not used.
                return UpdateHelper.JsonToObject<GOpenUser>(PCHttpResponse.GetResponseString(GetInfoService, request, traceId, out statusCode, null));
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and gives null.
                LogHelper.WriteErrorLog("[UIDInterface.GetUserInfo]" + ex.Message);
                return null;
            }
        }
    }
}
