/*
 * Two-property holder for the server-domain reply; both values stay null until they are assigned.
 */
namespace SyreBex.Service.FeedBackLogRequest
{
    /// <summary>
    /// 取上传域名的应答：上传域名和之后两步请求携带的 accessToken
    /// </summary>
    public class GetUploadserverDomain
    {
        public string serverDomain { get; set; }

        public string accessToken { get; set; }
    }
}
