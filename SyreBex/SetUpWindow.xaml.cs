/*
 * Settings window. The constructor shows the current language, download folder and cache flag.
 * Each handler writes a change to the in-memory properties first and then saves it under its
 * column name. HasTasks lets callers ask whether uploads or downloads are still queued or running.
 */
using System.Windows;
using System.Windows.Forms;
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;

namespace SyreBex
{
    /// <summary>
    /// 设置窗口：语言、下载目录与退出时删除本地缓存，改动立即保存到 UserProperties 表
    /// </summary>
    public partial class SetUpWindow : CommonWindow
    {
        public SetUpWindow()
        {
            InitializeComponent();
            // These assignments run before the window is loaded, so any SelectionChanged they
            // raise is ignored by the IsLoaded check.
            language.SelectedValue = ShareData.UserPropertiesShow.Language;
            downloadFolder.Text = ShareData.UserPropertiesShow.DownLoadFolder;
            isDelCacheFile.IsChecked = ShareData.UserPropertiesShow.IsDelCacheFile == 1;
        }

        /// <summary>
        /// 还有排队或正在执行的传输任务
        /// </summary>
        public bool HasTasks
        {
            get
            {
                return TaskManager<UploadTask>.Instance.TaskListCount + TaskManager<DownloadTask>.Instance.TaskListCount > 0;
            }
        }

        private void Language_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            string value = language.SelectedValue as string;
            // Also skips a null value and a reselection of the current language, so resources
            // reload only on a real change.
            if (!IsLoaded || value == null || value == ShareData.UserPropertiesShow.Language)
            {
                return;
            }
            ShareData.UserPropertiesShow.Language = value;
            ShareData.IsChangeLanguage = true;
            ShareData.SaveUserProperty("Language", value);
            // Resources reload after the value is saved, and IsChangeLanguage records that the
            // language changed.
            App.LoadLanguage(value);
        }

        private void ChangeDownloadFolder_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = ShareData.UserPropertiesShow.DownLoadFolder })
            {
                // Cancel leaves the folder unchanged, and the using block disposes the dialog
                // either way.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ShareData.UserPropertiesShow.DownLoadFolder = dialog.SelectedPath;
                    ShareData.SaveUserProperty("DownLoadFolder", dialog.SelectedPath);
                    downloadFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void IsDelCacheFile_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as off; the flag is stored as 1 or 0.
            int value = isDelCacheFile.IsChecked == true ? 1 : 0;
            ShareData.UserPropertiesShow.IsDelCacheFile = value;
            ShareData.SaveUserProperty("IsDelCacheFile", value.ToString());
            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.Setting_IsDelCacheFile, OperateType.Click, 1, OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", value)));
        }
    }
}
