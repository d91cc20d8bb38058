/*
 * Sends album 1.0 commands as POST requests, appending the command name to the address built by
 * the base class.
 */
using System;
using SyreBex.Model;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 云相册1.0接口请求：基地址为 InterfaceDescription.CloudPhotoUrl，所有接口共用一个 servlet，
    /// 由 cmd 参数（接口类别名）区分，请求体为 JSON
    /// </summary>
    public class CloudPhotoPCRequest<T> : PCHttpRequest<T>
    {
        public CloudPhotoPCRequest() : base(InterfaceDescription.CloudPhotoUrl)
        {
        }

        public T HttpRequest(CloudPhotoInterfaceType interfaceType, object body, ErrorModel errorModel)
        {
            return base.HttpRequest(interfaceType, "POST", body, errorModel);
        }

        protected override string GetUrl(Enum requestType, string method, object body, string query)
        {
            // The enum member name becomes the cmd value after URL encoding; for example
            // QueryVersion ends the address with ?cmd=QueryVersion.
            return base.GetUrl(requestType, method, body, query) + "?cmd=" + EncoderHelper.UrlEncode(requestType.ToString());
        }
    }
}
