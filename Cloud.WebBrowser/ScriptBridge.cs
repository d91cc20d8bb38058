using System;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 页面脚本调用PC的对象: a browser control registers it as "pcclient"; the page's script calls
    /// its methods, and each hands the call to the control.
    /// </summary>
    public class ScriptBridge
    {
        public Action<string, bool?> AuthCodeReceived { get; set; }

        public Action<string, string, object[]> PortalCalled { get; set; }

        /// <summary>
        /// 登录页交出授权码
        /// </summary>
        public void getAuthCode(string authCode, bool? isAutoLogin)
        {
            AuthCodeReceived?.Invoke(authCode, isAutoLogin);
        }

        /// <summary>
        /// 门户页面调用PC: proxy and methodName name a class of the program and its method.
        /// </summary>
        public void callPC(string proxy, string methodName, object[] args)
        {
            PortalCalled?.Invoke(proxy, methodName, args);
        }
    }
}
