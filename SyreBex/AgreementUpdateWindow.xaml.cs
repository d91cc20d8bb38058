/*
 * Hosts the service-agreement dialog, whose outcome is decided by the view model, and reacts
 * through callbacks for closing, messages and height. On load it takes the localized terms HTML
 * from resources, rewrites the element id that the HTML's script looks up to the service key
 * passed in, and renders it in the embedded browser. Accepting sets DialogResult true and closes
 * the window. Declining logs the exit, starts a new instance with the OnlyRestart argument on a
 * worker thread, and then kills the current process.
 */
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Controls;
using SyreBex.Controls.Properties;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Enum;
using SyreBex.Service.OperationLog;
using SyreBex.Service;
using System.Diagnostics;
using SyreBex.Service.Static;
using System.Windows.Controls;
using SyreBex.WebBrowser;

namespace SyreBex
{
    /// <summary>
    /// AgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AgreementUpdateWindow : CommonWindow
    {
        AgreementViewModel _viewModel = null;
        /// <summary>
        /// Service key such as abc, ab, ac or bc; it replaces the abc_item id in the HTML and, for
        /// English, selects the window height.
        /// </summary>
        private string services { get; set; }
        public AgreementUpdateWindow(string title,string services)
        {
            InitializeComponent();
            ShowInTaskbar = true;
            this.services = services; 
            _viewModel = new AgreementViewModel(title, services);
            _viewModel.CloseWindowAction += _viewModel_CloseWindowAction;
            _viewModel.ShowMessage += ShowViewModelMsg;
            _viewModel.ChangeHeightAction += ChangeHeight;
            DataContext = _viewModel;

            // The browser control is disposed on close, whichever path closed the window.
            this.Closed += AgreementUpdateWindow_Closed;
            
        }

        private void AgreementUpdateWindow_Closed(object sender, EventArgs e)
        {
            SignPortal.Dispose();
        }

        private void CommonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
            // The hyphen in the language code is swapped for an underscore, so language en-US
            // looks up the resource WebsiteServiceTerms_en_US.
            string resourceKey = "WebsiteServiceTerms_" + ShareData.UserPropertiesShow.Language;
            object protocolCtx = SyreBex.Controls.Properties.Resources.ResourceManager.GetObject(
                resourceKey.Replace("-", "_"));
            // With no resource for the language, nothing is loaded and the browser stays empty
            // instead of failing.
            if (protocolCtx != null)
            {
                SignPortal.LoadHtml(
                    protocolCtx.ToString().Replace("getElementById(\"abc_item\")", "getElementById(\"" + services + "\")"));
            }
            try
            {
                string language = ShareData.UserPropertiesShow.Language;
                // Only English shifts the browser margin and sets a height per service key: abc
                // gives 394, and ab, ac or bc gives 374. Other languages, and any unlisted key,
                // keep the size from the XAML.
                if (language.ToLower().Equals("en-us"))
                {
                    BdBrowser.Margin = new Thickness(12, 30, 0, 0);
                    switch (services)
                    {
                        case "abc":
                            this.Height = 394;
                            break;
                        case "ab":
                        case "ac":
                        case "bc":
                            this.Height = 374;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private async void _viewModel_CloseWindowAction()
        {
            // Accepted: DialogResult true is what the code that opened this dialog reads before
            // continuing to login.
            if (_viewModel.DialogResult)
            {
                this.DialogResult = true;
                this.Close();
                LogHelper.WriteTraceLog(ModuleType.ClientInit, UpLogType.kLogLevelApp, this.GetType().Name, nameof(_viewModel_CloseWindowAction), "agreement is true to login");
                BiLogManager.Instance.OperateLog(UpLogType.kLogLevelApp, new System.Collections.Generic.Dictionary<string, object> {
                    { nameof(_viewModel_CloseWindowAction), "agreement is true to login" }
                });
                return;
            }
            // Declined: the tray icon is hidden, the exit logs and the restart are awaited on a
            // worker thread so they finish, and only after that is this process killed.
            App.HideNotifyIcon(false);
            await Task.Run(() =>
            {
                BiLogManager.Instance.OperateLog(UpLogType.kLogLevelTerminalShutDown);
                LogHelper.WriteTraceLog(ModuleType.ClientInit, UpLogType.kLogLevelApp, this.GetType().Name, nameof(_viewModel_CloseWindowAction), "agreement is false to restart");
                BiLogManager.Instance.OperateLog(UpLogType.kLogLevelApp, new System.Collections.Generic.Dictionary<string, object> {
                    { nameof(_viewModel_CloseWindowAction), "agreement is false to restart" }
                });
                OperationLogManger.Instance.OperateLog(OperateSpecialEventType.ExitSoftwareFromProtocolPage, OperateType.Click, 1, OperationLogManger.GetExtend(Utils.Helpers.Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)),
                        ShareData.IsSqliteInitSuccess ? ShareData.CurrentPageType.ToString() : "Login", null);
                OperationLogManger.Instance.OperateLog(OperateSpecialEventType.ExitSoftware, OperateType.Exit, 1, OperationLogManger.GetExtend(Utils.Helpers.Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)),
                        ShareData.IsSqliteInitSuccess ? ShareData.CurrentPageType.ToString() : "Login", null);
                                  try
                                  {
                                   RTChangeAT.DeleteRT();
                                   // The new instance starts from this executable's own path with
                                   // OnlyRestart; if this throws, it is logged and the kill below
                                   // still runs.
                                   Process.Start(Process.GetCurrentProcess().MainModule.FileName, "OnlyRestart");
                                   }
                                   catch(Exception ex)
                                  {
                                    LogHelper.WriteErrorLog(ex);
                                  } });
            Process.GetCurrentProcess().Kill();
        }

        private void ShowViewModelMsg(object sender, AgreeMsgInfoModel msgInfo)
        {
            // Any type other than the exact string error is shown as a normal message.
            if (msgInfo.MsgType.Equals("error"))
            {
                PopupDialogHelper.MessageError(this, msgInfo.MsgInfo);
            }
            else
            {
                PopupDialogHelper.MessageNormal(this, msgInfo.MsgInfo);
            }
        }

        public void ChangeHeight(double height)
        {
            this.Height = height;
        }
    }
}
