/*
 * Fetches cloud configuration over HTTP and turns the JSON reply into a typed object.
 * GetCloudConfigResponse first asks DataTimingCheck whether a request is allowed. GetResponse then
 * builds a HttpWebRequest from the _baseUri, _method and _postData held by AHttpRequest, adds
 * headers through SetUpdateRequestHeader and GetAuthorizationHeader, and returns the body text for
 * UpdateHelper.JsonToObject.
 */
using SyreBex.Interface;
using SyreBex.Utils.Helpers;
using System;
using System.IO;
using System.Net;
using System.Text;
using SyreBex.Service.Static;

namespace SyreBex.Service
{
    public class OMCloudConfigRequest : AHttpRequest
    {
        public OMCloudConfigRequest(String baseUri, string postData = null) : base(baseUri, postData)
        {
        }

        public OMCloudConfigRequest(String baseUri) : base(baseUri)
        {
        }

        /// <summary>
        /// After the base constructor stores the URI, it is rebuilt through
        /// OmConfigHelper.BulidGetUrl with the config name.
        /// </summary>
        public OMCloudConfigRequest(String baseUri, string config, long version) : this(baseUri)
        {
            _baseUri = OmConfigHelper.BulidGetUrl(_baseUri, config);
        }

        public T GetCloudConfigResponse<T>(string configKey = "")
        {
            // When requests are not allowed, no call is made and the result is default(T), which
            // is null for reference types.
            if (!DataTimingCheck.CheckAllowHttpRequest())
                return default(T);

            return UpdateHelper.JsonToObject<T>(this.GetResponse());
        }

        public override string GetResponse()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_baseUri);

            request.Method = _method;
            request.ContentType = "application/json;charset=utf-8";
            request.UserAgent = "Mozilla/5.0";
            request.ProtocolVersion = HttpVersion.Version11;
            request.CookieContainer = new CookieContainer();

            this.SetUpdateRequestHeader(request);

            // ContentLength is set before the request stream is opened, as HttpWebRequest
            // requires; the body is the UTF-8 bytes of _postData.
            if (request.Method.Equals("POST"))
            {
                byte[] byteData = Encoding.UTF8.GetBytes(_postData);
                request.ContentLength = byteData.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(byteData, 0, byteData.Length);
                }
            }

            string result = string.Empty;
            // Only a 200 reply yields text; any other success status returns an empty string, and
            // error statuses surface as the WebException thrown by GetResponse.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (Stream stream = response.GetResponseStream())
                {
                    result = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                }
            }
            return result;
        }

        private void SetUpdateRequestHeader(HttpWebRequest request)
        {
            request.Headers.Add("Authorization", this.GetAuthorizationHeader());
            request.Headers.Add("x-hw-auth-version", "1");
            request.Headers.Add("x-hw-device-brand", OSHelper.GetBiosVendor());
            request.Headers.Add("x-hw-device-manufacturer", OSHelper.GetBiosManufacturer());
            request.Headers.Add("x-hw-account-brand-id", Global.ShareData.UserInfo.Account_brand_id);
            request.Headers.Add("x-hw-app-brand-id", "1");
        }

        private string GetAuthorizationHeader()
        {
            // The header is Base64 of five colon-joined fields. With accountName empty the text
            // reads 8:deviceId:packageName::token, so the account slot shows as the double colon.
            string authType = "8";
            string deviceId = Global.ShareData.MacAddressEncrypt;
            string accountName = "";
            string at = string.IsNullOrEmpty(EncoderHelper.UrlEncode(Global.ShareData.UserInfo.AT)) ? "" : EncoderHelper.UrlEncode(Global.ShareData.UserInfo.AT);
            string appName = InterfaceDescription.PACKAGE_NAME;
            
            byte[] bytes = Encoding.UTF8.GetBytes(authType + ":" + deviceId + ":" + appName + ":" + accountName + ":" + at);
            return Convert.ToBase64String(bytes);
        }
    }
}
