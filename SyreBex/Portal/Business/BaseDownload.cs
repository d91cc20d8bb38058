/*
 * Common entry point for downloads that decides whether a download may proceed before calling the
 * subclass. Unless the user has set a default download folder, it first shows the download dialog.
 * If that dialog is not confirmed, it returns without downloading; when the TV portal page is
 * current, it first sends a serialized file-lock list so the transfer UI can reset its state.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// Subclasses implement DownloadFile; callers go through Download so the folder dialog runs
    /// first.
    /// </summary>
    public abstract class BaseDownload
    {
        /// <summary>
        /// Receives the argument from Download unchanged, either a URL or JSON.
        /// </summary>
        public abstract void DownloadFile(string urlOrJson);

        public void Download(string urlOrJson)
        {
            // Missing user properties are treated as "no default folder", so the dialog is shown.
            if (ShareData.UserPropertiesShow == null || ShareData.UserPropertiesShow.IsDefaultDownLoadFolder != 1)
            {
                var result = AppManager.Instance.App.ShowDownloadWindow();
                //pc端响应下载弹框
                //可能为tv端提前点击了下载，直接提示，需要到弹框关闭传输器的页面改变状态
                if (result != true)
                {
                    // A false or null dialog result cancels the download.
                    if (PageType.TVPACAPP == ShareData.CurrentPageType)
                    {
                        PCCallPortalEventArgs dataHandler = null;
                        var fileLock = new FileLockObject()
                        {
                            OperationEnable = true,
                            EnablePath = "/"
                        };
                        // A single lock that enables operations on the root path "/".
                        string fileLocksJson = JsonConvert.SerializeObject(new List<FileLockObject> { fileLock });
                        dataHandler = new PCCallPortalEventArgs(ModuleType.Portal, "Download", new object[] { fileLocksJson });
                        Messenger.Instance().Notify("TransferCompletePCCallCommand", dataHandler);
                    }
                    return;
                }
            }
            // Reached when a default folder is set or the dialog returned true.
            DownloadFile(urlOrJson);
        }
    }
}
