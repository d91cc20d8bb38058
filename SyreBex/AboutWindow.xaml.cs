/*
 * Shows the about dialog. The constructor builds its view model, subscribes this window to the
 * model's error callback and binds the model as the data context. Any error message the view model
 * raises then appears as an error popup owned by this window.
 */
using SyreBex.ViewModel;
using System.Windows;
using SyreBex.Controls;

namespace SyreBex
{
    /// <summary>
    /// AboutWindow.xaml  
    /// </summary>
    public partial class AboutWindow : CommonWindow
    {
        private AboutWindowViewModel _viewModel;

        /// <summary>
        /// 关于
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
            
            _viewModel = new AboutWindowViewModel();
            _viewModel.ShowErrorAction += _viewModel_ShowErrorAction;
            DataContext = _viewModel;
        }
        /// <summary>
        /// 提示框
        /// </summary>
        /// <param name="errorMsg"></param>
        private void _viewModel_ShowErrorAction(string errorMsg)
        {
            PopupDialogHelper.MessageError(this, errorMsg);
        }

    }
}
