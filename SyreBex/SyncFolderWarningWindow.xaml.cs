/*
 * Code-behind for a dialog warning about the sync folder, bound to a SyncFolderWarningViewModel.
 * Its button confirms with a DialogResult of true. ActiveFolderBroswer lets the user pick a new
 * sync folder and checks it in order: free space on its drive, path length, then a clash with the
 * cache folder. Only a folder that passes all three checks is stored in ShareData and in the
 * UserProperties table. The owner window is then closed.
 */
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Application = System.Windows.Application;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SyreBex
{
    /// <summary>
    /// SyncFolderWarningWndow.xaml 的交互逻辑
    /// </summary>
    public partial class SyncFolderWarningWindow : CommonWindow
    {
        private SyncFolderWarningViewModel _syncFolderWarningViewModel;
        public SyncFolderWarningWindow()
        {
            InitializeComponent();
            //加载ViewModel层
            _syncFolderWarningViewModel = new SyncFolderWarningViewModel();
            DataContext = _syncFolderWarningViewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void ActiveFolderBroswer()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = Application.Current.FindResource("SelectPosition").ToString();
            // The browser opens at the current sync folder.
            folderBrowserDialog.SelectedPath = ShareData.UserPropertiesShow.SyncCloudFolder;
            //弹出窗口
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //若路径长度大于0
                string selectedPath = folderBrowserDialog.SelectedPath;
                if (selectedPath.Length > 0)
                {
                    double dReadySize = 0;
                    // The first character of the path becomes a drive root such as "D:\" to match
                    // DriveInfo.Name. A path that does not start with a drive letter matches no
                    // drive, so the free space stays 0 and the space check rejects it.
                    string driveStrTemp = string.Concat(selectedPath.Substring(0, 1), ":\\");
                    DriveInfo[] drivers = DriveInfo.GetDrives();
                    //获得磁盘剩余空间
                    foreach (DriveInfo drive in drivers)
                    {
                        if (drive.Name == driveStrTemp)
                        {
                            try
                            {
                                // Integer division of the byte count gives whole megabytes. For
                                // example, 157286400 bytes divided by 1048576 gives 150, which
                                // passes the 100 MB check. If reading the space throws, the error
                                // is logged and the value stays 0.
                                dReadySize = drive.TotalFreeSpace / 1048576;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex.Message);
                            }
                        }
                    }
                    //选择盘符剩余大于100 M
                    if (dReadySize < 100)
                    {
                        // Logs the selection as cancelled, then names the drive letter in the
                        // error.
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.SelectSyncFolder, OperateType.Cancel, null, 1);
                        MessageBoxHelper.MessageError(this, string.Format(string.Concat("{0}", Application.Current.FindResource("SelectDiskTip")), selectedPath.Substring(0, 1)), Application.Current.FindResource("FullPrompt_Btn") as string, "");
                    }
                    else if (folderBrowserDialog.SelectedPath.Length > 100)
                    {
                        // Paths longer than 100 characters are refused after the space check.
                        MessageBoxHelper.MessageError(this, this.FindResource("pathTooLong_warning") as string, this.FindResource("FullPrompt_Btn") as string, "");
                    }
                    else if(folderBrowserDialog.SelectedPath == ShareData.UserPropertiesShow.CacheFolder)
                    {
                        // Choosing the cache folder sets the shared warning text and opens another
                        // instance of this window modally.
                        this.Invoke(() =>
                        {
                            ShareData.UserPropertiesShow.WarningText = this.FindResource("SyncFolderWarning_InnerText") as string;
                            SyncFolderWarningWindow wnd = new SyncFolderWarningWindow();
                            wnd.Activate();
                            wnd.ShowDialog();
                        });
                    }
                    else
                    {
                        //保存同步盘
                        ShareData.UserPropertiesShow.SyncCloudFolder = folderBrowserDialog.SelectedPath;

                        // Single quotes in the path are doubled before being placed inside the SQL
                        // literal. The update runs asynchronously and is not awaited.
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.SyncCloudFolder.Replace("'", "''"), "SyncCloudFolder"));

                        // Closes the owner window rather than this one.
                        this.Owner.Close();
                    }
                }
            }
            else
            {
                // Cancelling the browser closes this window without setting a DialogResult.
                this.Close();
            }
        }
    }
}
