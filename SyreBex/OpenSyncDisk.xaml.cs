using SyreBex.Common;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace SyreBex
{
    /// <summary>
    /// OpenSyncDisk.xaml 的交互逻辑：同步盘的引导（OpenGalvorioCloudSyncViewModel，直到同步盘开过一次）和同步目录的
    /// 选择（OpenSyncDiskViewModel）。Opened as the first window after the first sign-in, it opens the main
    /// window when it closes.
    /// </summary>
    public partial class OpenSyncDisk : CommonWindow
    {
        private readonly OpenSyncDiskViewModel _viewModel;
        private readonly OpenGalvorioCloudSyncViewModel _guideViewModel;

        public OpenSyncDisk()
        {
            InitializeComponent();
            _viewModel = new OpenSyncDiskViewModel();
            _viewModel.OpenLaterAction += CloseSyncDisk;
            _viewModel.SaveAction += Save;
            _viewModel.ChangePositionAction += ChangePosition;
            DataContext = _viewModel;

            _guideViewModel = new OpenGalvorioCloudSyncViewModel();
            _guideViewModel.OpenLaterAction += CloseSyncDisk;
            _guideViewModel.SaveAction += ShowSyncFolder;
            guidePanel.DataContext = _guideViewModel;

            // No sync folder chosen yet: the proposal is one in the user's profile.
            if (string.IsNullOrEmpty(_viewModel.userPropertiesShow.SyncCloudFolder))
            {
                SetSyncFolder(Path.Combine(FileHelper.UserProfilePath, GlobalConstDescription.syncDiskName));
            }
            if (ShareData.UserPropertiesShow.IsSyncSwitchOnceOpen)
            {
                ShowSyncFolder();
            }
        }

        private void ShowSyncFolder()
        {
            guidePanel.Visibility = Visibility.Collapsed;
            _viewModel.OpenSyncDiskVisible = Visibility.Visible;
        }

        /// <summary>
        /// The folder shown and kept in the dialog's copy of the user properties.
        /// </summary>
        private void SetSyncFolder(string folder)
        {
            _viewModel.SyncFolderPosition = folder;
            _viewModel.SyncFolderLongPosition = folder;
        }

        /// <summary>
        /// Lets the user pick another sync folder and applies the sync folder rules to it
        /// (SyncFolderWarningViewModel.CheckSyncFolder): a refused folder is explained, the cache
        /// folder in the sync folder warning window.
        /// </summary>
        private void ChangePosition()
        {
            var dialog = new FolderBrowserDialog
            {
                Description = FindResource("SelectPosition") as string,
                SelectedPath = _viewModel.userPropertiesShow.SyncCloudFolder
            };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || dialog.SelectedPath.Length == 0)
            {
                return;
            }
            string selectedPath = dialog.SelectedPath;
            string refusal = SyncFolderWarningViewModel.CheckSyncFolder(selectedPath);
            if (refusal == null)
            {
                SetSyncFolder(selectedPath);
            }
            else if (refusal == "SyncFolderWarning_InnerText")
            {
                ShareData.UserPropertiesShow.WarningText = FindResource(refusal) as string;
                new SyncFolderWarningWindow { Owner = this }.ShowDialog();
            }
            else
            {
                // The free-space text follows the drive letter, e.g. "D drive has less than 100 MB free".
                string message = refusal == "SelectDiskTip" ? selectedPath.Substring(0, 1) + FindResource(refusal) : FindResource(refusal) as string;
                MessageBoxHelper.MessageError(this, message, FindResource("FullPrompt_Btn") as string);
            }
        }

        /// <summary>
        /// Turns the sync disk on with the chosen folder: the settings are kept, the folder created
        /// and, unless the main window is still to open (which starts it), the sync program started.
        /// </summary>
        private void Save()
        {
            string folder = _viewModel.userPropertiesShow.SyncCloudFolder;
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            ShareData.UserPropertiesShow.SyncCloudFolder = folder;
            ShareData.UserPropertiesShow.IsSyncSwitchOpen = true;
            ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen = 0;
            ShareData.SaveUserProperty("SyncCloudFolder", folder);
            ShareData.SaveUserProperty("IsSyncSwitchOpen", "1");
            ShareData.SaveUserProperty("IsSyncSwitchOnceOpen", "1");
            ShareData.SaveUserProperty("IsSyncSwitchFirstOpen", "0");
            if (Application.Current.MainWindow != this)
            {
                try
                {
                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyncFile.exe"), FileHelper.GetUtf8(folder));
                    MonitorHelper.Instance.SetSyncRoot(folder);
                    MonitorHelper.Instance.InitTimer();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
            CloseSyncDisk();
        }

        /// <summary>
        /// After the first sign-in this window stands in for the main window: closing it ends the first
        /// login and opens the main window (which starts the sync program when the sync disk is on).
        /// </summary>
        private void CloseSyncDisk()
        {
            if (Application.Current.MainWindow != this)
            {
                Close();
                return;
            }
            ShareData.UserPropertiesShow.isFirstLogin = 1;
            ShareData.SaveUserProperty("isFirstLogin", "1");
            var mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            Close();
            mainWindow.Show();
        }
    }
}
