/*
 * Login page model: BaseLoginModel plus an auto-login flag that notifies under its literal name.
 */
using SyreBex.Model;
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 登陆界面实体
    /// </summary>
    public class LoginWindowModel : BaseLoginModel
    {
        #region 自动登陆
        /// <summary>
        /// 自动登陆
        /// </summary>
        private bool? _isAutoLogin;
        /// <summary>
        /// Nullable bool that is null until assigned, so readers must handle three states.
        /// </summary>
        public bool? IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                _isAutoLogin = value;
                OnPropertyChanged("IsAutoLogin");
            }
        }

        #endregion
    }


}
