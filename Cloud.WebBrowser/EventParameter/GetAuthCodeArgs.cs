using System;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 登录页交出的授权码, with the page's auto-login choice (null when the page did not say).
    /// </summary>
    public class GetAuthCodeArgs : EventArgs
    {
        public GetAuthCodeArgs(string authCode, bool? isAutoLogin)
        {
            AuthCode = authCode;
            IsAutoLogin = isAutoLogin;
        }

        public string AuthCode { get; private set; }

        public bool? IsAutoLogin { get; private set; }
    }
}
