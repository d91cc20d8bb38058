/*
 * Lists when an update check runs, and members after Manual number on implicitly as 4, 5 and 6.
 */
namespace SyreBex.Model.UpdateModels
{
    public enum CheckUpdaeStatuTimeTypes
    {
        BeforeLogin = 0,
        Clocking = 1,
        AfterLogin = 2,
        Manual = 3,
        /// <summary>
        /// 登录时检查（4）、托盘中用户检查（5）、头像菜单中手动检查（6）
        /// </summary>
        UpdateLogin,
        UserChecked,
        Manualcheck
    }
}
