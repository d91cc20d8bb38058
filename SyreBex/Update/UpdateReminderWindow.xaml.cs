/*
 * Shows an update reminder whose data context is an UpdateReminderViewModel built from the shared
 * UpdateParameterModel, and reacts to the view model's two events. Updating now sets the shared
 * model to the download state with forced upgrade, opens a download window, hands it the
 * main-window role if this window held it, then closes. Postponing either exits the process or
 * shows a delay dialog before closing. Callers use showRightBottom instead of ShowDialog to get
 * corner placement.
 */
using SyreBex.Model.UpdateModels;
using SyreBex.ViewModel.Update;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreBex.Update {
    /// <summary>
    /// UpdateReminderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateReminderWindow : Window {
        /// <summary>
        /// Set by showRightBottom before the dialog opens and read once in Window_Loaded.
        /// </summary>
        bool isShowRightBottom = false;

        public void showRightBottom(bool ShowRightBottom) {
            this.isShowRightBottom = ShowRightBottom;
            this.ShowDialog();
        }

        UpdateParameterModel _updateParameterModel;

        public UpdateReminderWindow(UpdateParameterModel updateParameterModel) {
            InitializeComponent();

            _updateParameterModel = updateParameterModel;
            UpdateReminderViewModel model = new UpdateReminderViewModel(this._updateParameterModel);
            this.DataContext = model;
            model.CancleUpdateEventHandler += _updateReminderViewModel_CancleUpdateEventHandler;
            model.ImmediateUpdateEventHandler += _updateReminderViewModel_ImmediateUpdateEventHandler;
        }

        UpdateDownloadWindow updateDownloadWindow;

        /// <summary>
        /// 立即更新
        /// </summary>
        private void _updateReminderViewModel_ImmediateUpdateEventHandler() {
            this.Dispatcher.BeginInvoke(new Action(delegate {
                _updateParameterModel.UpdateStateType = UpdateStateTypes.Download;
                _updateParameterModel.ForceUpgrade = true;

                updateDownloadWindow = new UpdateDownloadWindow(_updateParameterModel);

                // The download window takes over as the application's main window before this one
                // closes, and this window is hidden first.
                if (Application.Current.MainWindow == this) {

                    Application.Current.MainWindow.Visibility = Visibility.Hidden;
                    Application.Current.MainWindow = updateDownloadWindow;
                }

                updateDownloadWindow.Show();

                this.DialogResult = true;
                this.Close();
            }));
        }
        /// <summary>
        /// Does nothing until an immediate update has created the download window; after that it
        /// restores and focuses that window and hides this one.
        /// </summary>
        public void ActiveUpdateDownloadWindow() {
            this.Dispatcher.BeginInvoke(new Action(delegate {
                if (updateDownloadWindow != null) {
                    updateDownloadWindow.WindowState = WindowState.Normal;
                    updateDownloadWindow.Activate();
                    this.Visibility = Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// 推迟更新
        /// </summary>
        /// <param name="forceUpgrade"></param>
        /// <param name="statuTime"></param>
        private void _updateReminderViewModel_CancleUpdateEventHandler(bool forceUpgrade, CheckUpdaeStatuTimeTypes statuTime) {
            // Invoke blocks the raising thread until the forced exit or the delay dialog's modal
            // loop finishes.
            this.Dispatcher.Invoke(new Action(delegate {
                // When an upgrade is forced, postponing is not allowed, so the process ends with
                // exit code 0.
                if (forceUpgrade == true) {
                    Environment.Exit(0);
                }
                else {
                    Window window = new UpdateLazyTimeWindow();
                    window.Owner = this;
                    window.ShowDialog();

                    this.Close();
                }
            }));
        }

        /// <summary>
        /// 边界拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                this.DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.Topmost = false;

            // Example: with a work area ending at 1920 by 1040 and a 400 by 200 window, Left
            // becomes 1520 and Top 840, touching the lower right corner.
            if (this.isShowRightBottom) {
                double screenHeight = SystemParameters.WorkArea.Bottom;
                double screenWidth = SystemParameters.WorkArea.Right;
                this.Top = screenHeight - this.ActualHeight;
                this.Left = screenWidth - this.ActualWidth;
            }
        }
    }
}
