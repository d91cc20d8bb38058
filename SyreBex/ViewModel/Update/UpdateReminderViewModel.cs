/*
 * Backs the update reminder window. The version and description are read live from the
 * UpdateParameterModel given at construction, and the two commands only raise events. Postponing
 * passes the model's force-upgrade flag and check timing to the handler, which decides what
 * follows.
 */
using System;
using SyreBex.Common.Mvvm;
using SyreBex.Model.UpdateModels;

namespace SyreBex.ViewModel.Update
{
    /// <summary>
    /// 升级提醒窗口的 ViewModel：显示新版本，立即更新或推迟更新
    /// </summary>
    public class UpdateReminderViewModel : BindableBase
    {
        private readonly UpdateParameterModel _updateParameterModel;

        public UpdateReminderViewModel(UpdateParameterModel updateParameterModel)
        {
            _updateParameterModel = updateParameterModel;
            ImmediateUpdateCommand = new RelayCommand(ImmediateUpdate);
            CancleUpdateCommand = new RelayCommand(CancleUpdate);
        }

        /// <summary>
        /// 推迟更新：是否强制升级、检查的时机
        /// </summary>
        public event Action<bool, CheckUpdaeStatuTimeTypes> CancleUpdateEventHandler;

        /// <summary>
        /// 立即更新
        /// </summary>
        public event Action ImmediateUpdateEventHandler;

        /// <summary>
        /// 新版本号
        /// </summary>
        public string NewVersion
        {
            // Read through on every get and never notified, so values changed after binding do not
            // refresh the view.
            get { return _updateParameterModel.Version; }
        }

        /// <summary>
        /// 新版本说明
        /// </summary>
        public string UpdateDescription
        {
            get { return _updateParameterModel.Description; }
        }

        public RelayCommand ImmediateUpdateCommand { get; set; }

        public RelayCommand CancleUpdateCommand { get; set; }

        private void ImmediateUpdate()
        {
            ImmediateUpdateEventHandler?.Invoke();
        }

        private void CancleUpdate()
        {
            // The flag and the timing are read when the button is pressed, so later changes to the
            // model are included.
            CancleUpdateEventHandler?.Invoke(_updateParameterModel.ForceUpgrade, _updateParameterModel.CheckTimeType);
        }
    }
}
