using System;
using SyreBex.Common.Mvvm;
using SyreBex.Global;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 云空间容量窗口: its figures come from the main window's capacity usage model; this closes the
    /// window and leads to the purchase page.
    /// </summary>
    public class CloudSpaceViewModel
    {
        public CloudSpaceViewModel()
        {
            CloseCommand = new RelayCommand(() => CloseWindowAction?.Invoke());
            PurchaseSpaceCommand = new RelayCommand(PurchaseSpace);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public event Action CloseWindowAction;

        public RelayCommand CloseCommand { get; private set; }

        /// <summary>
        /// 升级空间
        /// </summary>
        public RelayCommand PurchaseSpaceCommand { get; private set; }

        private void PurchaseSpace()
        {
            CloseWindowAction?.Invoke();
            AppManager.Instance.App.ShowPurchaseSpaceWindow("");
        }
    }
}
