namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 用 RT 换取 AT（/pcclient/refreshtoken）的应答
    /// </summary>
    public class ResultAT
    {
        /// <summary>
        /// 新的访问令牌(AT)
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// AT 的有效时长（秒）
        /// </summary>
        public int expiresIn { get; set; }
    }
}
