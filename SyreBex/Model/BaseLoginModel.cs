/*
 * Shared bindable state for login-style pages that host a web view: the page URL, loading, error
 * and browser visibilities, a click gate, the user name and two messages. Each setter stores the
 * value and then calls OnPropertyChanged with the property name written as a literal, so renaming
 * a property means renaming its string too. Two fields read text from application resources while
 * the object is constructed, so an instance can only be built once a WPF Application holding those
 * keys is running.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model
{
    public class BaseLoginModel:BindableBase
    {
        #region 网页地址

        private string _url;

        /// <summary>
        ///     登陆地址
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                OnPropertyChanged("Url");
            }
        }

        #endregion 网页地址

        #region 错误界面

        /// <summary>
        /// Starts Collapsed, so the error panel is hidden until a caller sets it to Visible.
        /// </summary>
        private Visibility _ShowInterMessage = Visibility.Collapsed;

        /// <summary>
        ///     显示错误信息界面
        /// </summary>
        public Visibility ShowInterMessage
        {
            get { return _ShowInterMessage; }
            set
            {
                _ShowInterMessage = value;
                OnPropertyChanged("ShowInterMessage");
            }
        }

        #endregion 错误界面

        #region 显示信息

        /// <summary>
        /// Runs during construction: FindResource throws if the key is missing, and
        /// Application.Current must not be null.
        /// </summary>
        private string _Error_Notice = Application.Current.FindResource("PostSkipErrorNotice").ToString();

        /// <summary>
        ///     错误信息显示
        /// </summary>
        public string Error_Notice
        {
            get { return _Error_Notice; }
            set
            {
                _Error_Notice = value;
                OnPropertyChanged("Error_Notice");
            }
        }

        #endregion 显示信息


        #region 是否可点击

        /// <summary>
        /// 是否可点击
        /// </summary>
        private bool _canClick = true;

        /// <summary>
        /// Starts true, so controls bound to it are enabled until a caller clears it.
        /// </summary>
        public bool CanClick
        {
            get { return _canClick; }
            set
            {
                _canClick = value;
                OnPropertyChanged("CanClick");
            }
        }

        #endregion

        #region 加载中的动画
        /// <summary>
        /// Left at default(Visibility), which is Visible, so the loading animation shows from
        /// construction until set otherwise.
        /// </summary>
        private Visibility _waitVisibility;

        /// <summary>
        /// 加载中动画的显示
        /// </summary>
        public Visibility WaitVisibility
        {
            get { return _waitVisibility; }
            set
            {
                _waitVisibility = value;
                OnPropertyChanged("WaitVisibility");
            }
        }

        #endregion

        #region 展现Web

        /// <summary>
        /// 展现Web页面
        /// </summary>
        private Visibility _browserVisibility = Visibility.Hidden;

        /// <summary>
        /// Starts Hidden rather than Collapsed, so the browser area keeps its layout space while
        /// not shown.
        /// </summary>
        public Visibility BrowserVisibility
        {
            get { return _browserVisibility; }
            set
            {
                _browserVisibility = value;
                OnPropertyChanged("BrowserVisibility");
            }
        }

        #endregion

        //UserName
        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }
        #region 展现正在加载界面提示语

        /// <summary>
        /// Same construction-time lookup as Error_Notice; a missing IsLoading key makes the
        /// constructor throw.
        /// </summary>
        private string _loadingmessage = Application.Current.FindResource("IsLoading").ToString();

        public string LoadingMessage
        {
            get { return _loadingmessage; }
            set
            {
                _loadingmessage = value;
                OnPropertyChanged("LoadingMessage");
            }
        }

        #endregion

        #region 刷新界面loading的显示

        /// <summary>
        /// 刷新界面loading的显示
        /// </summary>
        private Visibility _RefreshLoading = Visibility.Collapsed;

        public Visibility RefreshLoading
        {
            get { return _RefreshLoading; }
            set
            {
                _RefreshLoading = value;
                OnPropertyChanged("RefreshLoading");
            }
        }

        #endregion
    }
}
