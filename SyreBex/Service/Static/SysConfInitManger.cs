/*
 * Sends the system-config init request and copies the returned user status into ShareData.
 */
using SyreBex.Global;
using SyreBex.Model.Basic;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 登录后初始化系统配置：取用户状态
    /// </summary>
    public class SysConfInitManger
    {
        public static void SysConfInit()
        {
            var response = PCInterfaceFactory.Instance.HttpRequest<SysInitResponse>(BasicType.SysConfInit, new object());
            // Changes the status only when the result is 0 and the status is non-empty; otherwise
            // the old value stays.
            if (response != null && response.Result == 0 && !string.IsNullOrEmpty(response.UserStatus))
            {
                ShareData.UserStatus = response.UserStatus;
            }
        }
    }
}
