/*
 * Drives the login window's browser. Once the browser is ready, LoadedLoginWindow calls
 * RefreshPage, which runs the base RefreshPage and then points Model.Url at the login page for the
 * current language. When a navigation finishes, the waiting view gives way to the browser unless
 * the network-error message is showing. When the base class raises CloseRequest, the handler finds
 * the open window that implements ILoginClose, asks the server whether agreements must be signed,
 * opens the agreement window if they must, and then closes the login window.
 */
using System.Linq;
using System.Windows;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json.Linq;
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
                ILoginClose login = Application.Current.Windows.OfType<ILoginClose>().FirstOrDefault();
                // 有更新的协议(101-107)时先签署：同意后继续登录，不同意时协议窗口重启客户端
                JObject sign = AgreementInterface.Instance().CheckSignStatus(ShareData.UserInfo.AT, ShareData.UserInfo.CountryCode);
                int code;
                // A missing login window, or a code that does not parse as an integer, skips the
                // agreement. Only codes 101 to 107 open it.
                if (login != null && int.TryParse((string)sign["code"], out code) && code > 100 && code < 108)
                {
                    login.OpenAgreement(Application.Current.FindResource("Agreement_Title").ToString(), (string)sign["services"]);
                }
                // LoginClose runs after OpenAgreement has returned, whether or not the agreement
                // was shown. The null-conditional call does nothing when no ILoginClose window is
                // open.
                login?.LoginClose();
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
            // The URL is rebuilt from the current language on every call, so a language change
            // takes effect on the next refresh.
            Model.Url = InterfaceDescription.PortalServerUrl + InterfaceDescription.LoginUrl + "?lang="
                + ShareData.UserPropertiesShow.Language.ToLower() + InterfaceDescription.LoginCommonParameter;
        }

        /// <summary>
        /// 登录页加载完成：隐藏等待界面，显示登录页
        /// </summary>
        protected override void Navigated(NavigateEventArgs e)
        {
            base.Navigated(e);
            // A null argument, or a visible network-error message, leaves both visibilities
            // unchanged so the error stays on screen. Clicking is enabled only after a normal
            // navigation.
            if (e != null && Model.ShowInterMessage != Visibility.Visible)
            {
                Model.WaitVisibility = Visibility.Collapsed;
                Model.BrowserVisibility = Visibility.Visible;
                Model.CanClick = true;
            }
        }
    }
}
