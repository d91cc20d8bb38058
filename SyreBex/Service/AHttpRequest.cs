/*
 * Keeps the address, optional body and derived method for subclasses to send in GetResponse; only
 * a null body gives GET, so an empty string still yields POST.
 */
namespace SyreBex.Service
{
    /// <summary>
    /// 单个地址的 HTTP 请求：有请求体时为 POST，否则为 GET；子类发送请求并返回应答文本
    /// </summary>
    public abstract class AHttpRequest
    {
        protected string _baseUri;
        protected string _postData;
        protected string _method;

        protected AHttpRequest(string baseUri) : this(baseUri, null)
        {
        }

        protected AHttpRequest(string baseUri, string postData)
        {
            _baseUri = baseUri;
            _postData = postData;
            _method = postData == null ? "GET" : "POST";
        }

        public abstract string GetResponse();
    }
}
