namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 登录响应码
    /// </summary>
    public enum LoginErrorCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// 其他(登录异常统一处理-
        /// </summary>
        Other = 900,

        /// <summary>
        /// 获取AT失败
        /// </summary>
        GetAT = 901,

        /// <summary>
        /// 获取用户Id失败
        /// </summary>
        GetUserId = 902,

        /// <summary>
        /// Push失败
        /// </summary>
        PushToken = 903,

        /// <summary>
        /// 用户注册失败
        /// </summary>
        UserReg = 904,

        /// <summary>
        /// 获取countryCode异常
        /// </summary>
        GetCountryCode = 905,

        /// <summary>
        /// Cookie失效用户重新登录
        /// </summary>
        ReLogin = 906,

        /// <summary>
        /// AT丢失，刷新获取
        /// </summary>
        ATLost = 907,

        /// <summary>
        /// CefSharp加载失败
        /// </summary>
        CefSharpLoadFailure = 908,

        /// <summary>
        /// This fills 909 between CefSharpLoadFailure (908) and PCManagerLoginError (910). Every
        /// failure code lies in the 900 range, apart from Success at 0. Any number outside the
        /// listed codes has no named member.
        /// </summary>
        PcErrorPage = 909,
        /// <summary>
        /// pc管家登录异常
        /// </summary>
        PCManagerLoginError = 910,

        /// <summary>
        /// pc管家服务不可用
        /// </summary>
        PCManagerNetError = 911,

        /// <summary>
        /// pc管家服务不存在
        /// </summary>
        PCManagerNotExist = 912,

        /// <summary>
        /// chinaCode错误
        /// </summary>
        CountryCodeError = 913,

        /// <summary>
        /// pc管家未登录
        /// </summary>
        PCManagerNotLogin = 914,

        /// <summary>
        /// 成功（Success 的简写）
        /// </summary>
        Suc = Success,

        /// <summary>
        /// pc客户端错误页（PcErrorPage 的简写）
        /// </summary>
        PcError = PcErrorPage
    }
}
