/*
 * Bindable model for the third-party login window; setting Url goes through SetProperty so bound
 * views can follow the change.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 第三方帐号登录窗口的模型
    /// </summary>
    public class ThirdPartLoginModel : BindableBase
    {
        private string _url;

        /// <summary>
        /// 第三方登录页面的地址
        /// </summary>
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }
    }
}
