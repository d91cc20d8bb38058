using System;
using System.IO;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 同步目录警告窗口的视图模型，以及选择同步目录的规则
    /// </summary>
    public class SyncFolderWarningViewModel : BindableBase
    {
        /// <summary>
        /// 警告文字（打开窗口前放在 ShareData.UserPropertiesShow.WarningText 中）
        /// </summary>
        public string WarningText
        {
            get { return ShareData.UserPropertiesShow.WarningText; }
        }

        /// <summary>
        /// Checks a folder chosen as the sync folder, in this order: its drive has at least 100 MB
        /// free, its path has at most 100 characters, it is not the cache folder. Returns null when
        /// the folder is accepted, otherwise the resource key of the refusal: "SelectDiskTip",
        /// "pathTooLong_warning" or "SyncFolderWarning_InnerText".
        /// </summary>
        public static string CheckSyncFolder(string selectedPath)
        {
            long freeMegabytes = 0;
            try
            {
                freeMegabytes = new DriveInfo(Path.GetPathRoot(selectedPath)).TotalFreeSpace / 1048576;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            if (freeMegabytes < 100)
            {
                return "SelectDiskTip";
            }
            if (selectedPath.Length > 100)
            {
                return "pathTooLong_warning";
            }
            if (selectedPath == ShareData.UserPropertiesShow.CacheFolder)
            {
                return "SyncFolderWarning_InnerText";
            }
            return null;
        }
    }
}
