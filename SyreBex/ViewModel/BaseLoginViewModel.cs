/*
 * Runs the login page shown in an embedded browser and keeps Model's wait spinner, browser and
 * error message in step with navigation. Navigation events reach the commands; leaving for the
 * authorize path switches to a "logging in" state, and failures end in NavigateError, which picks
 * the message text and sets CanClick back to true. Logging in with an auth code runs
 * LoginBeginOperation and then LoginEndOperation on a background thread, then asks the view to
 * close. The error page's code is read on a separate async call and then mapped to a message.
 * Derived classes must assign Model, because every handler writes to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Xml;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Application = System.Windows.Application;

namespace SyreBex.ViewModel
{
    public abstract class BaseLoginViewModel
    {
        /// <summary>
        /// Set by the derived class; the handlers below dereference it without a null check.
        /// </summary>
        public BaseLoginModel Model { get; protected set; }

        public BaseLoginViewModel()
        {
            NavigatedCommand = new RelayCommand<NavigateEventArgs>(Navigated);
            RefreshRequest = new InteractionRequest<Notification>();
            CloseRequest = new InteractionRequest<Notification>();
            NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(NavigateError);
            Refresh = new RelayCommand(RefreshPage);
            NavigatingCommand = new RelayCommand<NavigateEventArgs>(Navigating);
            GetAuthCodeCommand = new RelayCommand<GetAuthCodeArgs>(GetAuthCode);
        }

        /// <summary>
        /// 跳出iframe
        /// </summary>
        public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }
        /// <summary>
        /// 刷新
        /// </summary>
        public InteractionRequest<Notification> RefreshRequest { get; private set; }
        /// <summary>
        /// 关闭
        /// </summary>
        public InteractionRequest<Notification> CloseRequest { get; private set; }
        /// <summary>
        /// 重新加载
        /// </summary>
        public RelayCommand Refresh { get; private set; }
        /// <summary>
        /// 网页加载错误
        /// </summary>
        public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }
        /// <summary>
        /// 开始加载网页
        /// </summary>
        public RelayCommand<NavigateEventArgs> NavigatingCommand { get; private set; }
        /// <summary>
        /// 开始Login按钮事件
        /// </summary>
        public RelayCommand<RoutedEventArgs> BeginLoginCommand { get; private set; }
        /// <summary>
        /// 使用授权码直接登录
        /// </summary>
        public RelayCommand<GetAuthCodeArgs> GetAuthCodeCommand { get; private set; }

        /// <summary>
        /// 获取AuthCode
        /// </summary>
        /// <param name="args">authcode和IsAutoLogin的值</param>
        private void GetAuthCode(GetAuthCodeArgs args)
        {
            // The stored auto-login choice is overwritten only when the caller supplies one and is
            // kept otherwise.
            if (args.IsAutoLogin.HasValue)
            {
                ShareData.UserInfo.IsAutoLogin = args.IsAutoLogin.Value;
            }

            // Runs off the UI thread: it stops at the first step that does not return Suc and
            // reports that code through CatchedError, so LoginEndOperation never runs after a
            // failed begin.
            void action()
            {
                //获取get/rt和accesstoken
                LoginErrorCode loginResult = LoginOperation.Instance.LoginBeginOperation(args.AuthCode);
                if (loginResult != LoginErrorCode.Suc)
                {
                    CatchedError(loginResult);
                    return;
                }

                // 通知PCM知道本次登陆的账号。
                if (LoginBySDK.Instance.HasInstallPCManager)
                {
                    // Marks PC Manager as logged in between the two login steps, only when
                    // LoginBySDK reports that it is installed.
                    ShareData.PCManagerIsLogin = true;
                }
                loginResult = LoginOperation.Instance.LoginEndOperation();
                if (loginResult != LoginErrorCode.Suc)
                {
                    CatchedError(loginResult);
                    return;
                }

                // Closing must happen on the UI thread, so the close request is dispatched from
                // this background thread.
                DispatcherHelper.RunAsync(() =>
                {
                    CloseRequest.Raise(new Notification
                    {
                        Method = "Close"
                    });
                });
                return;

            }
            // Made a background thread so a login still in progress does not keep the process
            // alive on exit.
            Thread authCodeHandler = new Thread(action) { IsBackground = true };
            authCodeHandler.Start();
        }
        /// <summary>
        /// 网页加载错误，刷新后重新加载
        /// </summary>
        /// <param name="e"></param>
        protected virtual void NavigateError(NavigateErrorEventArgs e)
        {
            // A null argument skips every message change and only sets CanClick back to true at
            // the end.
            if (e != null)
            {
                // A chrome-error URL or error code 0 counts as a network problem: it shows the
                // network notice and keeps RT, so CatchedError with code 0 also lands here.
                if ((!string.IsNullOrEmpty(e.FailedUrl) && e.FailedUrl.Contains("chrome-error://")) || e.ErrorCode == 0)
                {
                    Model.WaitVisibility = Visibility.Collapsed;
                    Model.BrowserVisibility = Visibility.Hidden;
                    Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString();
                    Model.ShowInterMessage = Visibility.Visible;
                }
                else if (e.ErrorCode != -3 && e.ErrorCode != 0)
                {
                    // Every other code except -3 deletes RT before the message is shown; -3 with
                    // an ordinary URL changes no display state at all.
                    RTChangeAT.DeleteRT();

                    Model.WaitVisibility = Visibility.Collapsed;
                    Model.BrowserVisibility = Visibility.Hidden;

                    // PcErrorPage is the code used to show a caller-supplied text in place of a
                    // built message.
                    if (e.ErrorCode == (int)LoginErrorCode.PcErrorPage)
                    {
                        Model.Error_Notice = e.ErrorText;
                    }
                    else
                    {
                        string errorCodeStr = Application.Current.FindResource("ErrorCodeNotice").ToString() + e.ErrorCode.ToString();
                        // Codes that are HTTP status values get the login notice, e.g. 500 gives
                        // the LoginSkipErrorNotice text plus the ErrorCodeNotice text plus "500";
                        // CefSharpLoadFailure and any non-HTTP code get the network notice with
                        // the same suffix.
                        if (Enum.IsDefined(typeof(HttpStatusCode), e.ErrorCode) && e.ErrorCode != (int)LoginErrorCode.CefSharpLoadFailure)
                        {
                            Model.Error_Notice = Application.Current.FindResource("LoginSkipErrorNotice").ToString() + errorCodeStr;
                        }
                        else
                        {
                            Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString() + errorCodeStr;
                        }
                    }

                    Model.ShowInterMessage = Visibility.Visible;
                }
                // The tray tip is reset for every non-null error, whichever branch ran.
                ShareData.NotLoginTrayTip = Application.Current.FindResource("MainWindow_Title").ToString();
            }
            // Runs on every path, so the user can click again after any error, including a null
            // one.
            Model.CanClick = true;
        }
        /// <summary>
        /// 页面刷新
        /// </summary>
        protected virtual void RefreshPage()
        {
            // Moves from the error view to the loading view and disables clicks; clicks come back
            // when NavigateError runs.
            Model.ShowInterMessage = Visibility.Collapsed;
            Model.WaitVisibility = Visibility.Visible;
            Model.BrowserVisibility = Visibility.Hidden;
            Model.LoadingMessage = Application.Current.FindResource("IsLoading").ToString();
            ShareData.NotLoginTrayTip = Application.Current.FindResource("MainWindow_Title").ToString();
            Model.CanClick = false;
        }

        private void Navigating(NavigateEventArgs e)
        {
            // Events with no URL or a relative URL are ignored before the Uri is built, which also
            // keeps the Uri constructor from throwing.
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }

            Uri uri = new Uri(e.Url);
            // Navigation to the authorize path means the user has submitted the login form, so the
            // "logging in" state is shown before the next page loads.
            if ("/oauth2/v2/authorize".Equals(uri.AbsolutePath))
            {
                //第一时间显示正在登录
                Model.WaitVisibility = Visibility.Visible;
                Model.ShowInterMessage = Visibility.Collapsed;
                Model.BrowserVisibility = Visibility.Hidden;
                Model.LoadingMessage = Application.Current.FindResource("IsLoggingin").ToString();
            }
            // Every well-formed navigation sets the not-logged-in tray tip.
            ShareData.NotLoginTrayTip = Application.Current.FindResource("NotifyIconNotLogin").ToString();
        }

        protected virtual void Navigated(NavigateEventArgs e)
        {
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }

            Uri uri = new Uri(e.Url);
            // Reaching the home path is only logged here; a derived override can add more
            // behaviour.
            if ("/pcHome".Equals(uri.AbsolutePath))
            {
                LogHelper.WriteTraceLog("Navigatd login is success");
            }
            else if ("/pcclient/pcErrorPage".Equals(uri.AbsolutePath))
            {
                // The error page is handled through BeginInvoke so that parsing and logging do not
                // hold up the navigation callback.
                new Action<NavigateEventArgs>((args) =>
                {
                    PcErrorPageOperation(args);
                }).BeginInvoke(e, null, null);
            }
        }

        protected virtual void CatchedError(LoginErrorCode errorCode)
        {
            // The args carry no URL, so only the error code chooses the branch in NavigateError;
            // the code is also sent to the BI log.
            NavigateError(new NavigateErrorEventArgs(null, null) { ErrorCode = (int)errorCode });
            BiLogManager.Instance.OperateLog(UpLogType.ErrorData,
            new Dictionary<string, object>() { { OperateBisicEventType.LoginOperation_CatchedError.ToString(), (int)errorCode } });
        }

        private void PcErrorPageOperation(NavigateEventArgs e)
        {
            LogHelper.WriteTraceLog(ModuleType.Base, UpLogType.ErrorData, this.GetType().Name, "PcErrorPageOperation", "AnalysiErrorPageData");
            string errorCode = null;
            string errorInfo = null;
            try
            {
                Uri uri = new Uri(e.Url);
                // The query is parsed only when it contains "code" somewhere; otherwise the page
                // body is read instead.
                if (!string.IsNullOrEmpty(uri.Query) && uri.Query.Contains("code"))
                {
                    string query = string.Empty;
                    if (uri.Query.Length > 0 && uri.Query.StartsWith("?"))
                    {
                        query = uri.Query.Substring(1);
                    }
                    // Example: "?code=-2&info=a%20b" splits into two pairs, giving errorCode "-2"
                    // and errorInfo "a b" after URL decoding; a pair with no '=' gives an empty
                    // string.
                    var pairs = query.Split('&');
                    foreach (var pair in pairs)
                    {
                        var keyAndValue = pair.Split('=');
                        if (pair.StartsWith("code"))
                        {
                            errorCode = keyAndValue.Length > 1 ? keyAndValue[1] : string.Empty;
                        }
                        else if (pair.StartsWith("info"))
                        {
                            errorInfo = keyAndValue.Length > 1 ? EncoderHelper.UrlDecode(keyAndValue[1]) : string.Empty;
                        }
                    }
                    LogHelper.WriteTraceLog($"[BaseLoginViewModel.PcErrorPageOperation] code:{errorCode}info:{errorInfo}");
                    BiLogManager.Instance.OperateLog(UpLogType.ErrorData,
                     new Dictionary<string, object>() {
                         {"PcErrorPage Code", errorCode },
                         {"PcErrorPage info", errorInfo }
                     });
                }
                else
                {
                    // The page HTML is loaded as XML with no resolver, so external entities are
                    // not fetched; the text inside <html> is read as a JSON object and its "code"
                    // key is used.
                    XmlDocument docHtml = new XmlDocument();
                    docHtml.XmlResolver = null;
                    docHtml.LoadXml(e.Html);
                    var datadict = JsonConvert.DeserializeObject<Dictionary<string, object>>(docHtml.SelectSingleNode("html").InnerText);
                    if (datadict != null)
                    {
                        if (datadict.ContainsKey("code"))
                        {
                            errorCode = datadict["code"].ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any parse failure is logged and processing goes on, with errorCode still null or
                // partly filled.
                LogHelper.WriteErrorLog(ex);
            }

            //code=-2:账户未开通应用
            if ("-2".Equals(errorCode) || "1102".Equals(errorCode))
            {
                // Codes -2 and 1102 show the service-not-supported text through the PcErrorPage
                // branch of NavigateError.
                NavigateError(new NavigateErrorEventArgs(null, null) { ErrorCode = (int)LoginErrorCode.PcErrorPage, ErrorText = Application.Current.FindResource("ErrorNotice_ServiceNotSupport").ToString() });
            }
            //默认pc客户端错误信息
            else
            {
                // Any other code, including null when nothing could be parsed, is reported as the
                // general PcError.
                CatchedError(LoginErrorCode.PcError);
            }
        }
    }
}
