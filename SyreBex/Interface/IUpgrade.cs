/*
 * Lets the login or main window show the upgrade reminder or download window for given update
 * parameters, and report whether the main window is shown.
 */
using SyreBex.Model.UpdateModels;

namespace SyreBex.Interface
{
    /// <summary>
    /// 显示升级提醒和升级下载的窗口
    /// </summary>
    public interface IUpgrade
    {
        void ShowUpdateReminderWindow(UpdateParameterModel updateParameterModel);

        void ShowUpdateDownLoadWindow(UpdateParameterModel updateParameterModel);

        /// <summary>
        /// 主窗口是否处于显示状态
        /// </summary>
        bool GetMainWindowState();
    }
}
