/*
 * Backs the data-migration notice window: either command closes it through AppManager, and opening
 * the details also launches the portal's help page. The `?.` skips closing when AppManager has no
 * App yet.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using System.Diagnostics;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 数据迁移提醒窗口模型
    /// </summary>
    public class DataMigratingWindowViewModel : BindableBase
    {
        public RelayCommand CloseWindowCommand { get; set; }
        public RelayCommand OpenDetailCommand { get; set; }

        public DataMigratingWindowViewModel()
        {
            this.CloseWindowCommand = new RelayCommand(this.CloseWindow);
            this.OpenDetailCommand = new RelayCommand(this.OpenDetail);
        }

        private void OpenDetail()
        {
            AppManager.Instance.App?.CloseDataMigratingWindow();
            // Hands the help address, the portal base URL plus "/dataversiontwohelp", to
            // Process.Start.
            Process.Start(InterfaceDescription.PortalUrl + "/dataversiontwohelp");
        }

        private void CloseWindow()
        {
            AppManager.Instance.App?.CloseDataMigratingWindow();
        }
    }
}
