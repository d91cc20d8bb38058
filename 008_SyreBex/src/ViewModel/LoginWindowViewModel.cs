using System.Linq;
using System.Windows;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using Application = System.Windows.Application;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 登录窗口的视图模型：浏览器就绪后打开登录页，登录成功后由登录窗口进入主界面
    /// </summary>
    public class LoginWindowViewModel : BaseLoginViewModel
    {
        public LoginWindowViewModel()
        {
            Model = new LoginWindowModel();
            CloseRequest.Raised += (sender, notification) =>
            {
                Application.Current.Windows.OfType<ILoginClose>().FirstOrDefault()?.LoginClose();
            };
        }

        /// <summary>
        /// 浏览器初始化完成：显示等待界面并打开登录页
        /// </summary>
        public void LoadedLoginWindow()
        {
            LogHelper.WriteTraceLog("[LoginWindowViewModel.LoadedLoginWindow] load login page");
            RefreshPage();
        }

        /// <summary>
        /// 显示等待界面并(重新)打开当前语言的登录页
        /// </summary>
        protected override void RefreshPage()
        {
            base.RefreshPage();
            Model.Url = InterfaceDescription.PortalServerUrl + InterfaceDescription.LoginUrl + "?lang="
                + ShareData.UserPropertiesShow.Language.ToLower() + InterfaceDescription.LoginCommonParameter;
        }

        /// <summary>
        /// 登录页加载完成：隐藏等待界面，显示登录页
        /// </summary>
        protected override void Navigated(NavigateEventArgs e)
        {
            base.Navigated(e);
            if (e != null && Model.ShowInterMessage != Visibility.Visible)
            {
                Model.WaitVisibility = Visibility.Collapsed;
                Model.BrowserVisibility = Visibility.Visible;
                Model.CanClick = true;
            }
        }
    }
}
