/*
 * Answers every call with fixed values: nothing installed, init unable to provide service, an
 * empty user id, not logged in on logout, and an uninit that does nothing.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 电脑管家登录 SDK 的替身：本机没有安装电脑管家，各调用都如实回答未安装
    /// </summary>
    public class LoginBySDK
    {
        /// <summary>
        /// Created eagerly; every caller shares this instance, which holds no state.
        /// </summary>
        private static readonly LoginBySDK instance = new LoginBySDK();

        public static LoginBySDK Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 是否安装了电脑管家
        /// </summary>
        public bool HasInstallPCManager
        {
            get { return false; }
        }

        public OauthErrorType InitSDK()
        {
            return OauthErrorType.OAUTH_PCMANAGER_CANNOT_PROVIDE_SERVICE;
        }

        /// <summary>
        /// 电脑管家登录的用户，未登录为空
        /// </summary>
        public string GetUserid()
        {
            // Empty means no logged-in user.
            return string.Empty;
        }

        public OauthErrorType Logout(LogOutType logOutType)
        {
            return OauthErrorType.OAUTH_IS_NOT_LOGIN;
        }

        public void UninitSDK()
        {
        }
    }
}
