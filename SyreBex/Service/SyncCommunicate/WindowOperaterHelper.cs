using System;
using SyreBex.Global;

namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// 同步盘要求时对资源管理器窗口的操作
    /// </summary>
    public class WindowOperaterHelper
    {
        /// <summary>
        /// 同步根目录变更前，关闭正在显示同步根目录（或其子目录）的资源管理器窗口，so that the
        /// folder is not held open while the sync engine moves it. The windows are found through the
        /// Windows shell (Shell.Application); without it nothing is closed.
        /// </summary>
        public static void OperaterFileExplorerBySyncRootChange()
        {
            string syncRoot = ShareData.UserPropertiesShow.SyncCloudFolder;
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            if (shellType == null || string.IsNullOrEmpty(syncRoot))
            {
                return;
            }
            dynamic shell = Activator.CreateInstance(shellType);
            foreach (dynamic window in shell.Windows())
            {
                // Folder windows have a file:/// location; browser windows of the shell do not.
                string location = window.LocationURL;
                if (!string.IsNullOrEmpty(location) && location.StartsWith("file:", StringComparison.OrdinalIgnoreCase)
                    && (new Uri(location).LocalPath.TrimEnd('\\') + "\\").StartsWith(syncRoot.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    window.Quit();
                }
            }
        }
    }
}
