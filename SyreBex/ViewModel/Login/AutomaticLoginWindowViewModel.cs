/*
 * Backs the window that asks whether to turn on automatic login. Confirming sets the flag in both
 * user-info objects, saves the property as the string "1", finishes the login through
 * LoginOperation and only then closes the window.
 */
using System;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service.Static;

namespace SyreBex.ViewModel.Login
{
    /// <summary>
    /// 首次登录后询问是否开启自动登录的窗口的视图模型
    /// </summary>
    public class AutomaticLoginWindowViewModel
    {
        public AutomaticLoginWindowViewModel()
        {
            ConfirmCommand = new RelayCommand(Confirm);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public event Action CloseAction;

        /// <summary>
        /// 开启自动登录
        /// </summary>
        public RelayCommand ConfirmCommand { get; private set; }

        /// <summary>
        /// 开启自动登录：保存设置与 RT，下次启动时自动登录
        /// </summary>
        private void Confirm()
        {
            ShareData.UserInfo.IsAutoLogin = true;
            ShareData.UserPropertiesShow.IsAutoLogin = true;
            ShareData.SaveUserProperty("IsAutoLogin", "1");
            LoginOperation.Instance.LoginEnd();
            CloseAction?.Invoke();
        }
    }
}
