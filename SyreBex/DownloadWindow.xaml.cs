/*
 * Asks where to download. The folder box starts from the saved setting and can be changed with a
 * folder browser; Confirm writes the folder and the not-ask-again choice to UserPropertiesShow and
 * the UserProperties table, then closes with true.
 */
using System.Windows;
using System.Windows.Forms;
using SyreBex.Controls;
using SyreBex.Global;

namespace SyreBex
{
    /// <summary>
    /// 下载前确认下载目录：确定时对话框结果为 true，目录存入 UserProperties；勾选不再询问后以后直接下载到该目录
    /// </summary>
    public partial class DownloadWindow : CommonWindow
    {
        public DownloadWindow(bool notAskAgainChecked)
        {
            InitializeComponent();
            downloadFolder.Text = ShareData.UserPropertiesShow.DownLoadFolder;
            notAskAgain.IsChecked = notAskAgainChecked;
        }

        private void ChangeFolder_Click(object sender, RoutedEventArgs e)
        {
            // The browser opens at the folder now in the box; cancelling it leaves the box
            // unchanged.
            using (var dialog = new FolderBrowserDialog { SelectedPath = downloadFolder.Text })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    downloadFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            ShareData.UserPropertiesShow.DownLoadFolder = downloadFolder.Text;
            // A null check box counts as unchecked, giving 0.
            ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = notAskAgain.IsChecked == true ? 1 : 0;
            // SaveUserProperty only updates existing rows, so this relies on LoadUserProperties
            // having created them.
            ShareData.SaveUserProperty("DownLoadFolder", downloadFolder.Text);
            ShareData.SaveUserProperty("IsDefaultDownLoadFolder", ShareData.UserPropertiesShow.IsDefaultDownLoadFolder.ToString());
            DialogResult = true;
        }
    }
}
