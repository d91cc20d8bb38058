namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 信息类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// UNKNON is -1, so the implicit members that follow start at 0: LOGOUT 0, LOGIN 1.
        /// </summary>
        UNKNON = -1,

        /// <summary>
        /// 退出
        /// </summary>
        LOGOUT,

        /// <summary>
        /// 登录
        /// </summary>
        LOGIN,

        /// <summary>
        /// CANCEL_LOGIN takes the next implicit value, 2.
        /// </summary>
        CANCEL_LOGIN,
    }

}
