/*
 * Drives automatic login. Once the browser is ready, a background thread trades the saved RT for
 * an AT, and the AT is put into the login page URL on the UI thread. Any failure goes through
 * CatchedError, which deletes the saved RT and asks the open auto-login window to show the error.
 * Close requests go to whichever open window implements ILoginClose.
 */
using System;
using System.Linq;
using System.Threading;
using SyreBex.Common.Enum;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Application = System.Windows.Application;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 自动登录的视图模型：用保存的 RT 换取 AT，再以 AT 打开登录页取得授权码完成登录；失败时由自动登录窗口提示
    /// </summary>
    public class AtuoLoginViewModel : BaseLoginViewModel
    {
        public AtuoLoginViewModel()
        {
            Model = new LoginWindowModel();
            // A close request closes the first open window that implements ILoginClose; if none is
            // open, nothing happens.
            CloseRequest.Raised += (sender, notification) =>
            {
                Application.Current.Windows.OfType<ILoginClose>().FirstOrDefault()?.LoginClose();
            };
        }

        /// <summary>
        /// 浏览器初始化完成：后台换取 AT 后打开 AT 登录页
        /// </summary>
        public void LoadedLoginWindow()
        {
            // The exchange runs off the UI thread on a background thread, which does not keep the
            // process alive at exit; every UI change is posted back through DispatcherHelper.
            new Thread(() =>
            {
                ResultAT result = RTChangeAT.DecryptGetAT(true);
                if (result == null)
                {
                    LogHelper.WriteTraceLog("[AtuoLoginViewModel.LoadedLoginWindow] RT change AT failed");
                    DispatcherHelper.RunAsync(new Action(() => CatchedError(LoginErrorCode.ATLost)));
                    return;
                }
                DispatcherHelper.RunAsync(new Action(() =>
                {
                    // The AT is URL-encoded because it goes into the query string, ahead of the
                    // common login parameters.
                    Model.Url = InterfaceDescription.CASBaseUrl + InterfaceDescription.CAS_ATUrl + "?at=" + EncoderHelper.UrlEncode(result.token)
                        + InterfaceDescription.LoginCommonParameter;
                }));
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 自动登录失败：删除保存的 RT，由自动登录窗口提示用户
        /// </summary>
        protected override void CatchedError(LoginErrorCode errorCode)
        {
            base.CatchedError(errorCode);
            // The base handler runs first, and only then is the saved RT removed.
            RTChangeAT.DeleteRT();
            // Posting through the dispatcher keeps the window lookup on the UI thread, whichever
            // thread called CatchedError.
            DispatcherHelper.RunAsync(new Action(() =>
            {
                Application.Current.Windows.OfType<IAutoLoginOperation>().FirstOrDefault()?.ShowErrorMessage(
                    Application.Current.FindResource("MainWindow_Title").ToString(), Model.Error_Notice);
            }));
        }
    }
}
