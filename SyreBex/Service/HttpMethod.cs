namespace SyreBex.Service
{
    /// <summary>
    /// 接口请求方式，调用方以名称（nameof）传给 PCInterfaceFactory.HttpRequest
    /// </summary>
    public enum HttpMethod
    {
        POST
    }
}
