/*
 * Logout kinds: SWITCH_ACCOUNT 0, LOGOUT_ACCOUNT 1 and Cloud 2, by implicit numbering.
 */
namespace SyreBex.Common.Enum
{
    public enum LogOutType
    {
        SWITCH_ACCOUNT,
        LOGOUT_ACCOUNT,
        /// <summary>
        /// 云空间客户端注销（2）
        /// </summary>
        Cloud
    }
}
