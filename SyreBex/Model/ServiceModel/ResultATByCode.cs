namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 用授权码换取 AT、RT（/pcclient/getAccessTokenByCode）的应答
    /// </summary>
    public class ResultATByCode : ResultAT
    {
        /// <summary>
        /// 刷新令牌(RT)
        /// </summary>
        public string refreshToken { get; set; }

        /// <summary>
        /// 登录的用户
        /// </summary>
        public string userId { get; set; }
    }
}
