namespace SyreBex.Common.Enum
{

    /// <summary>
    /// Oauth 错误码
    /// </summary>
    public enum OauthErrorType
    {
        /// <summary>
        /// 未知情况
        /// </summary>
        OAUTH_UNKNONW = -1,

        /// <summary>
        /// 正常返回
        /// </summary>
        OAUTH_OK = 0,

        /// <summary>
        /// 分配内存出错
        /// </summary>
        OAUTH_ALLOC_MEMORY_FAILED = 1,

        /// <summary>
        /// 函数未实现
        /// </summary>
        OAUTH_NOT_IMPLEMENT = 2,

        /// <summary>
        /// 内部错误
        /// </summary>
        OAUTH_INTERNAL_ERROR = 3,

        /// <summary>
        /// 登录超时
        /// </summary>
        OAUTH_TIME_OUT = 4,

        /// <summary>
        /// 参数非法
        /// </summary>
        OAUTH_INVALID_PARAMETER = 5,

        /// <summary>
        /// 没有登录
        /// </summary>
        OAUTH_IS_NOT_LOGIN = 6,

        /// <summary>
        /// 网络异常
        /// </summary>
        OAUTH_NET_ERROR = 7,

        /// <summary>
        /// 其他错误
        /// </summary>
        OAUTH_OTHER_ERROR = 8,

        /// <summary>
        /// PCMANAGER 相关的错误
        /// </summary>
        OAUTH_PCMANAGER_CANNOT_PROVIDE_SERVICE = 9,

        /// <summary>
        /// 提供的服务错误，原因是因为oauth 服务端异常，并非PCManager 异常
        /// </summary>
        OAUTH_GET_CODE_FAILED = 10,

        /// <summary>
        /// 当前账户不支持
        /// </summary>
        OAUTH_NOT_SUPPORT_ACCOUNT = 11,

        /// <summary>
        /// 成功，即 OAUTH_OK
        /// </summary>
        SUCESS = OAUTH_OK
    }
}
