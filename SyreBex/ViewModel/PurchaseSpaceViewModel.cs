/*
 * Drives an embedded browser page for the purchase space, whose address is the portal base URL,
 * the configured purchase-space path and an optional ad parameter. The view binds browser events
 * to the commands built in the constructor. Navigation events switch between a loading indicator
 * and the browser. A /pcHome page is sent back to the purchase page. A login fragment or the site
 * root starts a re-login. Re-login attempts are counted across calls and capped by a configured
 * retry count, and failures go through NavigateError, which fills a localized error notice and
 * re-enables clicking.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Portal;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex.ViewModel
{
    public class PurchaseSpaceViewModel
    {
        #region property

        /// <summary>
        /// Counts re-login attempts across navigations; ReLogin increments it on every call and
        /// sets it back to zero only when it gives up.
        /// </summary>
        private int ReLoginCount = 0;

        public PurchaseSpaceModel Model { get; private set; }

        public string AdParameter { get; private set; }
        #endregion

        #region function
        //跳转路径
        private string Address
        {
            get
            {
                // Rebuilt on every read, so it reflects the current shared portal path;
                // AdParameter is appended as is, with no separator added.
                return InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.PurchaseSpace) + AdParameter;
            }
        }

        #endregion

        #region command
        //页面打开和正在打开
        public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }
        public RelayCommand<NavigateEventArgs> NavigatingCommand { get; private set; }
        public InteractionRequest<Notification> BrowserRequest { get; private set; }

        //打开页面失败
        public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }
        public RelayCommand<RoutedEventArgs> WebInitCommand { get; private set; }
        //logout logo
        public RelayCommand<RoutedEventArgs> LogoutCommand { get; private set; }
        //刷新
        public InteractionRequest<Notification> RefreshRequest { get; private set; }
        // 调用PC插件
        public RelayCommand<PortalCallPCEventArgs> PortalCallPCCommand { get; set; }
        public RelayCommand Refresh { get; private set; }
        #endregion

        #region construction
        /// <summary>
        /// With the default empty adParameter the address is just the base URL plus the page path.
        /// </summary>
        public PurchaseSpaceViewModel(string adParameter = "")
        {
            this.AdParameter = adParameter;
            this.NavigatedCommand = new RelayCommand<NavigateEventArgs>(this.Navigated);
            this.NavigatingCommand = new RelayCommand<NavigateEventArgs>(this.Navigating);
            this.BrowserRequest = new InteractionRequest<Notification>();

            this.NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(this.NavigateError);
            this.WebInitCommand = new RelayCommand<RoutedEventArgs>(this.WebInit);
            this.Model = new PurchaseSpaceModel();

            this.RefreshRequest = new InteractionRequest<Notification>();
            Refresh = new RelayCommand(RefreshPage);
            this.PortalCallPCCommand = new RelayCommand<PortalCallPCEventArgs>(this.PortalCallPC);
            this.LogoutCommand = new RelayCommand<RoutedEventArgs>(PortalLogout);
        }
        #endregion

        #region event

        private void PortalLogout(RoutedEventArgs e)
        {
        }
        private void WebInit(RoutedEventArgs e)
        {
            // Keeps the browser hidden behind the loading indicator until Navigated sees the
            // purchase-space path.
            ShowVisiblity(false);
            this.Model.Url = Address;
        }
        private void RefreshPage()
        {
            // Clears any error notice and shows loading; CanClick stays false until NavigateError
            // sets it back to true.
            this.Model.ShowInterMessage = Visibility.Collapsed;
            this.Model.RefreshLoading = Visibility.Visible;
            this.Model.BrowserVisibility = Visibility.Hidden;
            this.Model.LoadingMessage = System.Windows.Application.Current.FindResource("IsLoading").ToString();
            Model.CanClick = false;
            // The view receives a "Refresh" notification whose only parameter is the current
            // address.
            this.RefreshRequest.Raise(
                new Notification()
                {
                    Method = "Refresh",
                    Parameter = new object[] { Address }
                });
        }

        private void ShowVisiblity(bool show)
        {
            if (show == true)
            {
                this.Model.RefreshLoading = Visibility.Collapsed;
                this.Model.BrowserVisibility = Visibility.Visible;
            }
            else
            {
                this.Model.RefreshLoading = Visibility.Visible;
                this.Model.BrowserVisibility = Visibility.Hidden;
            }
        }

        private void Navigating(NavigateEventArgs e)
        {
            // Null, relative or malformed URLs are ignored, so Uri construction below cannot throw
            // on them.
            if (e != null && Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                Uri uri = new Uri(e.Url);
                if ("#/CloudLogin".Equals(uri.Fragment)
                    || "/".Equals(uri.AbsolutePath))
                {
                    ReLogin(e.Url);
                }
            }
        }

        private void Navigated(NavigateEventArgs e)
        {
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }
            Uri uri = new Uri(e.Url);

            // Sends the browser from /pcHome back to the same address that Address builds.
            if ("/pcHome".Equals(uri.AbsolutePath))
            {
                this.BrowserRequest.Raise(new Notification()
                {
                    Method = "RefreshUrl",
                    Parameter = new object[] { InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.PurchaseSpace) + AdParameter }
                }
                );
            }
            // Path and fragment are joined before matching, so a page path that appears in the
            // fragment also reveals the browser.
            if ((uri.AbsolutePath + uri.Fragment).Contains(ShareData.PcclientProperties.GetPortalPath(PageType.PurchaseSpace)))
            {
                ShowVisiblity(true);
            }
        }

        /// <summary>
        /// Being async void, its exceptions are not observed by Navigating, which returns before
        /// the check completes.
        /// </summary>
        private async void ReLogin(string url)
        {
            ShowVisiblity(false);
            ReLoginCount++;

            // Uses 3 retries when the shared properties are null.
            int retryCount = ShareData.PcclientProperties != null ? ShareData.PcclientProperties.RetryCount : 3;

            // With retryCount 3, the fourth consecutive call lands here; the lost flag also lands
            // here whatever the count, and the counter is reset so the next attempt starts over.
            if (ReLoginCount > retryCount || DataTimingCheck.ATLost)
            {
                // The error code is ATLost when the lost flag is set, otherwise ReLogin.
                NavigateError(new NavigateErrorEventArgs(null, null) { FailedUrl = url, ErrorCode = DataTimingCheck.ATLost ? (int)LoginErrorCode.ATLost : (int)LoginErrorCode.ReLogin });
                LogHelper.WriteTraceLog("ReLogin:" + this.ReLoginCount + " time, exit:" + (int)LoginErrorCode.ReLogin);
                ReLoginCount = 0;
            }
            else
            {
                // The check runs on a thread-pool thread so the caller's thread is not blocked;
                // await resumes on the captured context before raising requests or updating the
                // model.
                if (await Task.Run(() =>
                    {
                        return DataTimingCheck.ATCheckAndUpdate(DateTime.Now);
                    }))
                {
                    LogHelper.WriteTraceLog("ReLogin:" + this.ReLoginCount + " time");
                    // The counter is not reset on success, so repeated login redirects keep
                    // counting toward the cap.
                    this.BrowserRequest.Raise(
                        new Notification()
                        {
                            Method = "ReLogin",
                        });
                }
                else
                {
                    NavigateError(new NavigateErrorEventArgs(null, null) { FailedUrl = url, ErrorCode = (int)LoginErrorCode.ATLost });
                    LogHelper.WriteTraceLog("ReLogin Get AT Lost");
                    ReLoginCount = 0;
                }
            }
        }
        /// <summary>
        /// Error codes -3 and 0 leave the notice untouched, but CanClick is still re-enabled at the
        /// end.
        /// </summary>
        private void NavigateError(NavigateErrorEventArgs e)
        {
            if (e != null)
            {
                // A chrome-error page is checked before any error code and shows the network
                // notice without a code number.
                if (!string.IsNullOrEmpty(e.FailedUrl) && e.FailedUrl.Contains("chrome-error://"))
                {
                    this.Model.RefreshLoading = Visibility.Collapsed;
                    this.Model.BrowserVisibility = Visibility.Hidden;
                    this.Model.Error_Notice = System.Windows.Application.Current.FindResource("NetSkipErrorNotice").ToString();

                    this.Model.ShowInterMessage = Visibility.Visible;
                }
                else if (e.ErrorCode != -3 && e.ErrorCode != 0)
                {
                    this.Model.RefreshLoading = Visibility.Collapsed;
                    this.Model.BrowserVisibility = Visibility.Hidden;
                    // For PcErrorPage the text supplied with the event is shown instead of a built
                    // message.
                    if (e.ErrorCode == (int)LoginErrorCode.PcErrorPage)
                    {
                        this.Model.Error_Notice = e.ErrorText;
                    }
                    else
                    {
                        string errMessage = System.Windows.Application.Current.FindResource("ErrorCodeNotice").ToString() + e.ErrorCode.ToString();
                        // A code that is also an HttpStatusCode value (e.g. 404) gets the login
                        // prefix, and every other code, including CefSharpLoadFailure, gets the
                        // network prefix; both are followed by the code notice and the number.
                        if (Enum.IsDefined(typeof(HttpStatusCode), e.ErrorCode) && e.ErrorCode != (int)LoginErrorCode.CefSharpLoadFailure)
                        {
                            this.Model.Error_Notice = System.Windows.Application.Current.FindResource("LoginSkipErrorNotice").ToString() + errMessage;
                        }
                        else
                        {
                            this.Model.Error_Notice = System.Windows.Application.Current.FindResource("NetSkipErrorNotice").ToString() + errMessage;
                        }
                    }
                    this.Model.ShowInterMessage = Visibility.Visible;
                }
            }
            // Runs for every call, including a null argument, so buttons disabled by RefreshPage
            // become usable again.
            this.Model.CanClick = true;
        }

        private void PortalCallPC(PortalCallPCEventArgs e)
        {
            // Forwards the portal's request unchanged to the shared caller.
            PortalCaller.Call(e);
        }
        #endregion
    }
}
