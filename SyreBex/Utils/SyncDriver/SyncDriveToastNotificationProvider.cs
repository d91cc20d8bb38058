using System.Runtime.CompilerServices;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Utils.SyncDriver
{
    /// <summary>
    /// 同步盘的提示（toast）：each method picks the language string of its toast and the values
    /// that go into it, and SyncDriveToastWindow shows it over the program. Toasts need the main
    /// window: before it exists (AppManager.Instance.App is null) nothing is shown, which also
    /// keeps these methods free of WPF where no application runs.
    /// </summary>
    public class SyncDriveToastNotificationProvider
    {
        private static readonly SyncDriveToastNotificationProvider _instance = new SyncDriveToastNotificationProvider();

        private SyncDriveToastNotificationProvider()
        {
        }

        public static SyncDriveToastNotificationProvider Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 云空间已满，无法继续同步
        /// </summary>
        public void SpacePopToastNotification()
        {
            Pop("Toast_SpaceFull");
        }

        /// <summary>
        /// 云空间即将用完；message 为同步盘给出的已用比例
        /// </summary>
        public void WillFullPopToastNotification(string message)
        {
            Pop("Toast_SpaceWillFull", message);
        }

        /// <summary>
        /// 文件夹层级超过 maxPathDepth，不再同步；message 为该文件夹
        /// </summary>
        public void FileDeepPopToastNotification(string message, int maxPathDepth)
        {
            Pop("Toast_FileDeep", message, maxPathDepth);
        }

        /// <summary>
        /// 本地磁盘空间不足；message 为同步盘给出的磁盘
        /// </summary>
        public void InsufficientPopToastNotification(string message)
        {
            Pop("Toast_Insufficient", message);
        }

        /// <summary>
        /// 文件正在下载，暂不能打开；message 为文件
        /// </summary>
        public void FileIsDownlodingtPopToastNotification(string message)
        {
            Pop("Toast_FileIsDownloading", message);
        }

        /// <summary>
        /// 同名文件已重命名；message 为新文件名
        /// </summary>
        public void RenamePopToastNotification(string message)
        {
            Pop("Toast_Rename", message);
        }

        /// <summary>
        /// 多个同名文件已重命名；message 为同步盘给出的数量
        /// </summary>
        public void RenamesPopToastNotification(string message)
        {
            Pop("Toast_Renames", message);
        }

        /// <summary>
        /// 推荐活动的提示
        /// </summary>
        public void PCADToastNotification()
        {
            Pop("Toast_PCAD");
        }

        private void Pop(string textKey, params object[] args)
        {
            if (AppManager.Instance.App == null)
            {
                LogHelper.WriteTraceLog("[SyncDriveToast] no main window, not shown:" + textKey);
                return;
            }
            PopWindow(textKey, args);
        }

        /// <summary>
        /// Kept apart so that the window class (WPF) is loaded only when a toast is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PopWindow(string textKey, object[] args)
        {
            SyncDriveToastWindow.Pop(textKey, args);
        }
    }
}
