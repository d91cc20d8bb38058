using System.Windows;
using System.Windows.Input;
using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 登录控件: the sign-in page. When the page hands over the authorization code (through the
    /// "pcclient" script object), IsAutoLogin takes the page's choice and GetAuthCodeCommand runs.
    /// </summary>
    public class LoginControl : BrowserControl
    {
        public static readonly DependencyProperty GetAuthCodeCommandProperty = DependencyProperty.Register(
            nameof(GetAuthCodeCommand), typeof(ICommand), typeof(LoginControl));

        public LoginControl()
        {
            Browser.RegisterJsObject("pcclient", new ScriptBridge
            {
                AuthCodeReceived = (authCode, isAutoLogin) => OnUi(() =>
                {
                    IsAutoLogin = isAutoLogin;
                    Execute(GetAuthCodeCommand, new GetAuthCodeArgs(authCode, isAutoLogin));
                })
            });
        }

        /// <summary>
        /// 页面上是否勾选了自动登录; null until the page has said.
        /// </summary>
        public bool? IsAutoLogin { get; private set; }

        public ICommand GetAuthCodeCommand
        {
            get { return (ICommand)GetValue(GetAuthCodeCommandProperty); }
            set { SetValue(GetAuthCodeCommandProperty, value); }
        }
    }
}
