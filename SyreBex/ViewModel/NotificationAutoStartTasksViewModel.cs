/*
 * Records whether the user wants to resume unfinished transfers. CloseCommand's bool parameter is
 * stored in Result, and then CloseWindowAction is raised.
 */
using System;
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 未完成传输提示的视图模型：用户选择是否继续上次没有完成的传输
    /// </summary>
    public class NotificationAutoStartTasksViewModel : BindableBase
    {
        public NotificationAutoStartTasksViewModel()
        {
            CloseCommand = new RelayCommand<bool>(Close);
        }

        /// <summary>
        /// 按钮命令，参数为用户的选择
        /// </summary>
        public RelayCommand<bool> CloseCommand { get; private set; }

        /// <summary>
        /// 用户的选择：true 为继续传输
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// 用户已选择，提示要关闭
        /// </summary>
        public event Action CloseWindowAction;

        private void Close(bool result)
        {
            // Result is set before the event fires, so a handler can read the choice as soon as it
            // is notified.
            Result = result;
            CloseWindowAction?.Invoke();
        }
    }
}
