/*
 * Exchanges a refresh token for an access token by a direct HTTP POST to the portal, and manages
 * the protected copy of the RT in the configuration store. DecryptGetAT reads and decrypts the
 * stored RT, then calls GetAT. DeleteRT clears both the stored copy and the in-memory one.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 用 RT 换取 AT。RT 经 DPAPI 保护后保存在配置文件中（ConfigEntityType.RT），供自动登录和退出时使用
    /// </summary>
    public class RTChangeAT
    {
        /// <summary>
        /// 用 RT 换取新的 AT，换不到（网络不通或 RT 被拒绝）时返回 null
        /// </summary>
        public static ResultAT GetAT(string rt)
        {
            int statusCode;
            // The status code is discarded.
            return GetAT(rt, out statusCode);
        }

        /// <summary>
        /// 同上，并给出应答的 HTTP 状态码（没有应答时为 -1）
        /// </summary>
        public static ResultAT GetAT(string rt, out int statusCode)
        {
            // Assigned first, so it is still -1 when the RT is empty and no request is made.
            statusCode = -1;
            if (string.IsNullOrEmpty(rt))
            {
                return null;
            }
            try
            {
                string traceId = InterfaceTraceID.CreateTraceID(PortalInferfaceType.RefreshToken);
                HttpWebRequest request = WebRequest.CreateHttp(InterfaceDescription.PortalServerUrl + InterfaceDescription.PortalRefreshTokenInterface);
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                // 30000 ms, that is 30 seconds.
                request.Timeout = 30000;
                foreach (var item in HttpsHeader.DefaultHeaders)
                {
                    request.Headers[item.Key] = item.Value;
                }
                // Set after the default headers, so it replaces a default header of the same name.
                request.Headers["x-hw-trace-id"] = traceId;
                // The body is {"refreshToken": rt} in UTF-8; ContentLength is the byte count, not
                // the character count.
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { refreshToken = rt }));
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                ResultAT result = UpdateHelper.JsonToObject<ResultAT>(PCHttpResponse.GetResponseString(InterfaceDescription.PortalRefreshTokenInterface, request, traceId, out statusCode, data));
                // An answer without a token is turned into null, so callers only test for null.
                return result == null || string.IsNullOrEmpty(result.token) ? null : result;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[RTChangeAT.GetAT]" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 取出保存的 RT 换取 AT，成功时更新当前用户的 AT 与 RT；saveRT 为 true 时把 RT 重新保存
        /// </summary>
        public static ResultAT DecryptGetAT(bool saveRT)
        {
            // Content that is not a byte array is treated like no stored RT.
            byte[] protectedRT = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.RT) as byte[];
            if (protectedRT == null || protectedRT.Length == 0)
            {
                return null;
            }
            string rt = Encoding.UTF8.GetString(SecurityHelper.Unprotect(protectedRT));
            ResultAT result = GetAT(rt);
            if (result != null)
            {
                ShareData.UserInfo.AT = result.token;
                // The RT that was used is kept. The stored copy is rewritten only when saveRT is
                // true.
                ShareData.UserInfo.RT = rt;
                if (saveRT)
                {
                    ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.RT, SecurityHelper.Protect(Encoding.UTF8.GetBytes(rt)));
                }
            }
            // On failure the stored RT and ShareData stay unchanged.
            return result;
        }

        /// <summary>
        /// 删除保存的 RT（注销或登录失败时），下次启动不再自动登录
        /// </summary>
        public static void DeleteRT()
        {
            // Passing null clears the stored entry.
            ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.RT, null);
            if (ShareData.UserInfo != null)
            {
                ShareData.UserInfo.RT = null;
            }
        }
    }
}
