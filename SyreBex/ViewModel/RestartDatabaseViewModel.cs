/*
 * Backs the restart-database confirmation dialog. Cancel only sets CloseTrigger to false, which
 * the view observes to close. Confirm hands work to the dispatcher helper that closes the dialog,
 * sets the shared restart flag, writes an immediate click log and a delayed special-event log,
 * sets CloseResut, and finally broadcasts the header logout message.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.ViewModel
{
    public class RestartDatabaseViewModel : BindableBase
    {
        #region Field
        /// <summary>
        /// Starts null, so the view sees no close request until Cancel or Confirm assigns false.
        /// </summary>
        private bool? _closeTrigger;
        #endregion

        #region Property
        //关闭触发器
        public bool? CloseTrigger
        {
            get
            {
                return _closeTrigger;
            }
            set
            {
                SetProperty(ref _closeTrigger, value);
            }
        }

        //关闭结果
        public bool CloseResut { get; set; }

        //取消
        public RelayCommand CancelCommand { get; set; }

        //重启数据库
        public RelayCommand ConfirmCommand { get; set; }
        #endregion

        public RestartDatabaseViewModel(bool isUpload = false)
        {
            CancelCommand = new RelayCommand(Cancel);
            ConfirmCommand = new RelayCommand(Confirm);
        }

        // 关闭
        private void Cancel()
        {
            CloseTrigger = false;
        }

        // 重启数据库
        private void Confirm()
        {
            // The try block covers only the RunAsync call itself; code inside the delegate is not
            // wrapped by this catch.
            try
            {
                DispatcherHelper.RunAsync(() =>
                {
                    LogHelper.WriteBeginTraceLog(ModuleType.MyCloud, UpLogType.CloudSpaceClick,
                        this.GetType().Name,
                        "Confirm",
                        "Restart database");
                    // The dialog is closed before the shared restart flag is set and the logs are
                    // written.
                    CloseTrigger = false;
                    ShareData.IsRestartDatabase = true;
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RestartDatabase, OperateType.Click,
                    1, null, 0,
                    OprTypeDelayedFlag.NoDelayed);
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.RestartDatabase, OperateType.SpecialEvent, 1, null, 0, OprTypeDelayedFlag.Delayed);
                    CloseResut = true;
                    // Sent last, after IsRestartDatabase is true, so a handler of this message can
                    // see that a restart was requested.
                    Common.Mvvm.Messenger.Instance().Notify("MainUserInfoHeaderLogOutCommand");
                });
   
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
    }
}
