using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Service.Static;
using SyreBex.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// 购买空间窗口: the portal's purchase page (billing is the server's); its calls into the
    /// program run through the view model. The space is queried again when the window closes, as a
    /// purchase changes it.
    /// </summary>
    public partial class PurchaseSpaceWindow : CommonWindow
    {
        private readonly PurchaseSpaceViewModel _viewModel;

        /// <param name="adParameter">附加在购买页地址后的活动参数</param>
        public PurchaseSpaceWindow(string adParameter = "")
        {
            InitializeComponent();
            _viewModel = new PurchaseSpaceViewModel(adParameter);
            _viewModel.BrowserRequest.Raised += ViewModel_Request;
            _viewModel.RefreshRequest.Raised += ViewModel_Request;
            DataContext = _viewModel;
        }

        private void PurchaseSpaceWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.WebInitCommand.Execute(e);
        }

        /// <summary>
        /// "Refresh" and "RefreshUrl" load the address given; "ReLogin" (the access token was renewed)
        /// loads the purchase page again.
        /// </summary>
        private void ViewModel_Request(object sender, Notification notification)
        {
            switch (notification.Method)
            {
                case "Refresh":
                case "RefreshUrl":
                    portal.Refresh((string)notification.Parameter[0]);
                    break;
                case "ReLogin":
                    portal.Refresh(_viewModel.Model.Url);
                    break;
            }
        }

        private void PurchaseSpaceWindow_Closed(object sender, EventArgs e)
        {
            portal.Dispose();
            Task.Run(() => UserSpaceManager.QuerySpace(true));
        }
    }
}
