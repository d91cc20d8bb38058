namespace SyreBex.Model.Business
{
    /// <summary>
    /// Business-API responses report success with resultCode 0. This differs from the CBS and basic
    /// responses, which use result.
    /// </summary>
    public class BaseBusinessResponse
    {  
        /// <summary>
        /// 响应码；0-成功，其它-失败
        /// </summary>
        public int resultCode { get; set; }

        /// <summary>
        /// 其它信息
        /// </summary>
        public string resultDesc { get; set; }
    }
}
