/*
 * Shows the automatic-login window and closes it when the view model raises CloseAction. On load
 * it is raised once above other windows without staying pinned on top.
 */
using SyreBex.ViewModel.Login;
using System.Windows;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex
{
    /// <summary>
    /// AutomaticLoginWindow.xaml
    /// </summary>
    public partial class AutomaticLoginWindow : CommonWindow
    {
        private readonly AutomaticLoginWindowViewModel _viewModel;

        /// <summary>
        /// 初始化
        /// </summary>
        public AutomaticLoginWindow()
        {  
            _viewModel = new AutomaticLoginWindowViewModel();
            _viewModel.CloseAction += _viewModel_CloseAction;
            DataContext = _viewModel;
            // The flag is set in the constructor, before the XAML is initialized or the window is
            // shown.
            ShareData.UserPropertiesShow.IsAppearAutomaticLoginWindow = true;
            InitializeComponent();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void _viewModel_CloseAction()
        {
            Close();
        }
        
        /// <summary>
        /// 窗口加载事件（保证窗口顶部）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteTraceLog("AutomaticLogin CommonWindow_Loaded");
            // Setting Topmost to true and straight back to false brings the window to the front
            // without pinning it there.
            Topmost = true;
            Topmost = false;
        }
    }
}
