using System.Data.SQLite;
using System.Windows;
using System.Windows.Forms;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Utils;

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
            ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = notAskAgain.IsChecked == true ? 1 : 0;
            SaveUserProperty("DownLoadFolder", downloadFolder.Text);
            SaveUserProperty("IsDefaultDownLoadFolder", ShareData.UserPropertiesShow.IsDefaultDownLoadFolder.ToString());
            DialogResult = true;
        }

        private static void SaveUserProperty(string key, string value)
        {
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync("UPDATE UserProperties SET Value = @Value WHERE Key = @Key;",
                new[] { new SQLiteParameter("@Value", value), new SQLiteParameter("@Key", key) });
        }
    }
}
