/*
 * Backs the dialog that chooses the local folder for cloud-disk sync and starts or postpones
 * syncing. On construction it works on a clone of the shared user properties, so folder edits
 * touch the copy and not ShareData until the owner saves. The short folder display is measured in
 * pixels with the app's content font, and that measurement decides whether the short or the long
 * folder label is visible. The later and save commands clear the shared window-loaded flag, log
 * the click, raise an event for the owning window and broadcast a Messenger notification. Helpers
 * choose a default sync folder from the drives and compute a folder's total size.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.IO;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// Dialog state and commands for choosing the sync folder; the owner handles OpenLaterAction,
    /// SaveAction and ChangePositionAction.
    /// </summary>
    public class OpenSyncDiskViewModel : BindableBase
    {
        /// <summary>
        /// Clone of ShareData.UserPropertiesShow made in the constructor; the folder setters write
        /// into it.
        /// </summary>
        private UserPropertiesShow _userPropertiesShow;

        /// <summary>
        /// Lower-case public name kept as is because bindings refer to it.
        /// </summary>
        public UserPropertiesShow userPropertiesShow
        {
            get
            {
                return _userPropertiesShow;
            }
            set
            {
                SetProperty(ref _userPropertiesShow, value);
            }
        }

        /// <summary>
        /// 多客离线主目录
        ///
        /// </summary>
        private string _syncGuideFolder;

        /// <summary>
        /// Setting this also copies the path into the cloned properties' SyncCloudFolder.
        /// </summary>
        public string SyncGuideFolder
        {
            set { SetProperty(ref _syncGuideFolder, value); userPropertiesShow.SyncCloudFolder = value; }
            get { return _syncGuideFolder; }
        }

        /// <summary>
        /// 桌面可用空间
        /// </summary>
        private string _deskTopSpace;

        /// <summary>
        /// Display text for free space on the desktop option; nothing in this class sets it.
        /// </summary>
        public string DeskTopSpace
        {
            set { SetProperty(ref _deskTopSpace, value); }
            get { return _deskTopSpace; }
        }

        /// <summary>
        /// 企业文档可用空间
        /// </summary>
        private string _documentsSpace;

        public string DocumentsSpace
        {
            set { SetProperty(ref _documentsSpace, value); }
            get { return _documentsSpace; }
        }

        /// <summary>
        /// 第一次和第二次打开控制
        /// </summary>
        private Visibility _openSyncDiskVisible = Visibility.Collapsed;

        /// <summary>
        /// Bound visibility of part of the dialog; this class never changes it from Collapsed.
        /// </summary>
        public Visibility OpenSyncDiskVisible
        {
            get
            {
                return _openSyncDiskVisible;
            }
            set
            {
                SetProperty(ref _openSyncDiskVisible, value);
            }
        }

        /// <summary>
        /// 云盘目录长是否显示
        /// </summary>
        private Visibility _syncFolderPositionLongVisible = Visibility.Collapsed;

        /// <summary>
        /// Shown instead of the short label when the measured path is wider than 230 pixels.
        /// </summary>
        public Visibility SyncFolderPositionLongVisible
        {
            get
            {
                return _syncFolderPositionLongVisible;
            }
            set
            {
                SetProperty(ref _syncFolderPositionLongVisible, value);
            }
        }

        /// <summary>
        /// 云盘目录短是否显示
        /// </summary>
        private Visibility _syncFolderPositionShortVisible;

        /// <summary>
        /// Set by the SyncFolderPosition getter, so it is only meaningful after that getter has
        /// run.
        /// </summary>
        public Visibility SyncFolderPositionShortVisible
        {
            get
            {
                return _syncFolderPositionShortVisible;
            }
            set
            {
                SetProperty(ref _syncFolderPositionShortVisible, value);
            }
        }

        /// <summary>
        /// 云盘目录长
        /// </summary>
        private string _syncFolderLongPosition = ShareData.UserPropertiesShow.SyncCloudFolder;

        /// <summary>
        /// Starts from the shared folder value read when the field was initialised; setting it also
        /// updates the clone's SyncCloudFolder.
        /// </summary>
        public string SyncFolderLongPosition
        {
            set { SetProperty(ref _syncFolderLongPosition, value); userPropertiesShow.SyncCloudFolder = value; }
            get { return _syncFolderLongPosition; }
        }

        /// <summary>
        /// 云盘目录短
        /// </summary>
        private string _syncFolderPosition = ShareData.UserPropertiesShow.SyncCloudFolder;

        /// <summary>
        /// The getter has side effects: each read remeasures the path and switches the short and
        /// long label visibilities.
        /// </summary>
        public string SyncFolderPosition
        {
            get
            {
                // FindResource throws if the "ContentFontFamily" or "ContentFontSize" resource is
                // missing from the application's resources.
                System.Windows.Media.FontFamily fontFamily = new System.Windows.Media.FontFamily(Application.Current.FindResource("ContentFontFamily").ToString());
                FontStyle fontStyle = FontStyles.Normal;
                FontWeight fontWeight = FontWeights.Normal;
                FontStretch fontStretch = FontStretches.Normal;
                double fontSize = Convert.ToDouble(Application.Current.FindResource("ContentFontSize"));
                System.Windows.Media.Typeface typeface = new System.Windows.Media.Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
                //获取字符串文字是否超过输入框长度
                double pixelWidth = 0.0;
                // Trims the path with "..." to fit 340 pixels and returns its measured width
                // through pixelWidth.
                var valueStr = StrHelper.Trim(_syncFolderPosition, "...", 340.0, typeface, fontSize, out pixelWidth);
                // A path 200 pixels wide shows the short label; one 300 pixels wide shows the long
                // label. Both branches return the same trimmed text.
                if (pixelWidth <= 230)
                {
                    SyncFolderPositionShortVisible = Visibility.Visible;
                    SyncFolderPositionLongVisible = Visibility.Hidden;
                    return valueStr;
                }
                else
                {
                    SyncFolderPositionShortVisible = Visibility.Hidden;
                    SyncFolderPositionLongVisible = Visibility.Visible;
                    return valueStr;
                }
            }
            // Setting stores the raw path; trimming happens on the next read.
            set
            {
                SetProperty(ref _syncFolderPosition, value);
            }
        }

        /// <summary>
        /// 稍后提示
        /// </summary>
        public RelayCommand OpenLaterCommand
        {
            get;
            private set;
        }

        public event Action OpenLaterAction;

        /// <summary>
        /// 保存
        /// </summary>
        public RelayCommand SaveCommand
        {
            get;
            private set;
        }

        public event Action SaveAction;

        /// <summary>
        /// 改变位置
        /// </summary>
        public RelayCommand ChangePositionCommand
        {
            get;
            private set;
        }

        public event Action ChangePositionAction;

        /// <summary>
        /// 桌面
        /// </summary>
        public RelayCommand DesktopCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 企业文档
        /// </summary>
        public RelayCommand DocumentsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The clone is made before the commands exist, so bindings never see a null
        /// userPropertiesShow.
        /// </summary>
        public OpenSyncDiskViewModel()
        {
            LoadSyncDiskData();
            //订阅指令
            OpenLaterCommand = new RelayCommand(CloseWindow);
            SaveCommand = new RelayCommand(SaveInfo);
            ChangePositionCommand = new RelayCommand(ChangePosition);
        }

        /// <summary>
        /// Only forwards to the owner, which presumably shows the folder picker and writes the
        /// result back.
        /// </summary>
        private void ChangePosition()
        {
            ChangePositionAction?.Invoke();
        }

        private void LoadSyncDiskData()
        {
            // Works on a copy so that cancelling leaves ShareData.UserPropertiesShow untouched.
            userPropertiesShow = PropertyHelper.CloneModel<UserPropertiesShow>(ShareData.UserPropertiesShow);
        }

        /// <summary>
        /// 初始化云盘主目录
        /// </summary>
        private string InitialSyncFolder()
        {
            // Reads the stored folder; a missing or empty value triggers choosing a default below.
            var value = SQLiteDBHelper.Instance.StringReader(string.Format("Select Value FROM UserProperties WHERE Key='{0}';", "SyncCloudFolder"));

            if (string.IsNullOrEmpty(value))
            {
                // Picks the first drive that is not the system drive, is fixed, has enough free
                // space and passes the permission check.
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                string sysdrive = Environment.GetEnvironmentVariable("systemdrive");
                // For example, "C:" becomes "C:\", which matches the form of DriveInfo.Name.
                string systemdrive = sysdrive + Path.DirectorySeparatorChar.ToString();
                string driver = string.Empty;
                foreach (DriveInfo d in allDrives)
                {
                    try
                    {
                        // Integer division by 1048576 (bytes per MiB) means a drive needs at least
                        // 101 MiB free; 100.9 MiB rounds down to 100 and fails.
                        bool isAviable = (d.TotalFreeSpace / (1048576) > 100) ? true : false;
                        if (!systemdrive.Equals(d.Name) && isAviable && d.DriveType == DriveType.Fixed && KnownFolderHelper.HasOperationPermission(d.Name))
                        {
                            driver = d.Name;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A drive that throws, such as one that is not ready, is logged and
                        // skipped, and the loop moves on.
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                }
                // If no other drive qualifies, the folder goes under the user profile on the
                // system drive.
                if (string.IsNullOrEmpty(driver))
                {
                    // Substring(3) drops the first three characters of the profile path; with
                    // "C:\Users\abc" and system drive "C:\", this gives "C:\Users\abc\".
                    driver = systemdrive + FileHelper.UserProfilePath.Substring(3) + Path.DirectorySeparatorChar.ToString();
                }
                // The sync folder is the chosen root plus the fixed sync-disk folder name, and it
                // is stored in the shared properties.
                ShareData.UserPropertiesShow.SyncCloudFolder = driver + GlobalConstDescription.syncDiskName;
                // Single quotes are doubled so the path is a valid SQL string literal; the update
                // is started asynchronously and not awaited here.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.SyncCloudFolder.Replace("'", "''"), "SyncCloudFolder"));
            }
            else
            {
                // A stored value is used as is, with no check that the folder exists.
                ShareData.UserPropertiesShow.SyncCloudFolder = value;
            }
            // Traces the chosen folder in both branches before returning it.
            LogHelper.WriteTraceLog(ModuleType.CloudStorage, Common.Enum.UpLogType.COMMON, this.GetType().Name, "SyncFolder" + ShareData.UserPropertiesShow.SyncCloudFolder);
            return ShareData.UserPropertiesShow.SyncCloudFolder;
        }




        /// <summary>
        /// Handler for the "later" command; the window-loaded flag is cleared before the owner's
        /// OpenLaterAction handlers run.
        /// </summary>
        private void CloseWindow()
        {
            //关闭
            ShareData.OpenSyncWindowLoaded = false;
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNCDISK_SETPARAMETERS_QUITCLICK,
                OperateType.ID, 1);
            //操作日志

            OpenLaterAction?.Invoke();

            // Only when the shared IsSyncSwitchFirstOpen is 1 are other components told that the
            // user postponed on the first opening.
            if (ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen == 1)
            {
                Messenger.Instance().Notify("OpenLater_FirstOpen");
            }
        }

        /// <summary>
        /// Handler for the save command: it marks that sync has been switched on once, lets the
        /// owner save, then asks listeners to refresh their button text.
        /// </summary>
        private void SaveInfo()
        {
            //保存数据到数据库并且启动同步程序关掉弹框
            ShareData.OpenSyncWindowLoaded = false;
            // Set on the shared properties, not on the clone, so it takes effect even if the owner
            // does not copy the clone back.
            ShareData.UserPropertiesShow.IsSyncSwitchOnceOpen = true;
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SYNCDISK_SETPARAMETERS_IMMSYNCCLICK,
                OperateType.ID, 1);
            //操作日志
            SaveAction?.Invoke();//关闭

            // Sent after SaveAction, so listeners see whatever the owner's handler saved.
            Messenger.Instance().Notify("RefreshButtonText");
        }

        /// <summary>
        /// Recursively sums file sizes in bytes, returning 0 for a missing or unpermitted folder.
        /// </summary>
        private long GetDirectoryLength(string path)
        {
            long length = 0;
            try
            {
                // A missing path returns 0 instead of throwing.
                if (!Directory.Exists(path))
                {
                    return 0;
                }
                if (!KnownFolderHelper.HasOperationPermission(path))
                {
                    return 0;
                }
                DirectoryInfo filedir = new DirectoryInfo(path);
                foreach (var file in filedir.GetFiles())
                {
                    // Equality test: a file whose only attribute is ReadOnly is skipped, but
                    // ReadOnly together with Archive is still counted.
                    if (file.Attributes != FileAttributes.ReadOnly)
                    {
                        length += file.Length;
                    }
                }
                //获取所有文件夹
                string[] dirs = Directory.GetDirectories(path);
                // Each subfolder is checked for permission before recursing, so denied folders add
                // nothing.
                foreach (var dir in dirs)
                {
                    if (KnownFolderHelper.HasOperationPermission(dir))
                    {
                        // For example, 10 bytes of files here plus a subfolder totalling 5 bytes
                        // gives 15.
                        length += GetDirectoryLength(dir);
                    }
                }
                return length;
            }
            catch (Exception ex)
            {
                // On an exception, the total gathered so far is returned rather than 0.
                LogHelper.WriteErrorLog(ex);
                return length;
            }
        }
    }
}
