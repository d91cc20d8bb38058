/*
 * Backs the about window: it shows the running client version, and on command it either brings an
 * already open upgrade download window forward or asks the update service for a manual check. The
 * check runs on a thread-pool thread through Task.Run. After the await, the code continues on the
 * context the command was run from. The answer sets exactly one of three outcomes: the update
 * reminder window, the up-to-date notice, or an error raised through ShowErrorAction.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 关于窗口的 ViewModel：显示客户端版本，检查更新
    /// </summary>
    public class AboutWindowViewModel : BindableBase
    {
        private string _updateNotice = "";

        public AboutWindowViewModel()
        {
            CheckUpdateCommand = new RelayCommand(CheckUpdate);
        }

        /// <summary>
        /// 检查失败时的提示
        /// </summary>
        public event Action<string> ShowErrorAction;

        /// <summary>
        /// 运行中的客户端版本
        /// </summary>
        public string Version
        {
            get { return ShareData.UserPropertiesShow.Version; }
        }

        /// <summary>
        /// 已是最新版本时的提示
        /// </summary>
        public string UpdateNotice
        {
            get { return _updateNotice; }
            set { SetProperty(ref _updateNotice, value); }
        }

        public RelayCommand CheckUpdateCommand { get; set; }

        /// <summary>
        /// 已有升级下载窗口时激活它；否则检查更新，有新版本时显示升级提醒
        /// </summary>
        private async void CheckUpdate()
        {
            // When MenuAction exists and ActiveUpdateDownloadWindow returns true, no new check is
            // started.
            if (AppManager.Instance.MenuAction != null && AppManager.Instance.MenuAction.ActiveUpdateDownloadWindow())
            {
                return;
            }
            // The request runs off the calling thread so the window is not blocked while it waits.
            UpdateParameterModel model = await Task.Run(() => UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Manual));
            LogHelper.WriteTraceLog("[AboutWindowViewModel.CheckUpdate]" + model.UpdateStateType);
            switch (model.UpdateStateType)
            {
                case UpdateStateTypes.HasNewer:
                    // If Upgrade is null, a newer version is found but nothing is shown.
                    AppManager.Instance.Upgrade?.ShowUpdateReminderWindow(model);
                    break;
                case UpdateStateTypes.NoNewer:
                    // TryFindResource returns null for a missing key, and the as cast gives null
                    // for a non-string, so the notice can become null.
                    UpdateNotice = Application.Current.TryFindResource("Update_Notice_Newest") as string;
                    break;
                // Every state other than HasNewer and NoNewer ends here with the no-network text.
                default:
                    ShowErrorAction?.Invoke(Application.Current.TryFindResource("Update_Notice_NoNetwork") as string);
                    break;
            }
        }
    }
}
