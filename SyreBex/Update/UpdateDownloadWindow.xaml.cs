/*
 * Downloads the installer on a worker thread and feeds progress into the SelfUpdateModel bound as
 * DataContext. If a path comes back and RunInstaller accepts it, the app shuts down; otherwise the
 * downloadFailed element is shown.
 */
using SyreBex.Model;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex.Update {
    /// <summary>
    /// 升级下载：下载新版本安装包并显示进度，安装包通过数字签名验证后运行并退出客户端
    /// </summary>
    public partial class UpdateDownloadWindow : Window {
        private readonly UpdateParameterModel _updateParameterModel;
        private readonly SelfUpdateModel _selfUpdateModel = new SelfUpdateModel();

        public UpdateDownloadWindow(UpdateParameterModel updateParameterModel) {
            InitializeComponent();
            _updateParameterModel = updateParameterModel;
            _selfUpdateModel.Url = updateParameterModel.DownloadUrl;
            _selfUpdateModel.IsForceUpate = updateParameterModel.ForceUpgrade;
            this.DataContext = _selfUpdateModel;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e) {
            // 进度在下载线程上更新，WPF 绑定自行转到界面线程
            string path = await Task.Run(() => UpdateSoftwareManager.Instance.DownloadInstaller(_updateParameterModel, (done, total) => {
                // When the total is unknown (0 or less), the maximum follows the bytes done, so
                // done 500 with total 0 sets both the maximum and the value to 500.
                _selfUpdateModel.DownloadPgMaximum = total > 0 ? total : done;
                _selfUpdateModel.DownloadProgressBarValue = done;
            }));
            _selfUpdateModel.ExcuteFilePath = path;
            if (path != null && UpdateSoftwareManager.Instance.RunInstaller(path)) {
                // 安装程序接手升级，客户端退出
                Application.Current.Shutdown();
                return;
            }
            // Reached when the download returns null or the installer does not start.
            downloadFailed.Visibility = Visibility.Visible;
        }
    }
}
