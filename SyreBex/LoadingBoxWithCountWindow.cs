/*
 * A loading box whose view model is created with the total count; each SetRemainingCount call adds
 * one finished item.
 */
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// 带进度数的等待框：显示“已完成数/总数”
    /// </summary>
    public class LoadingBoxWithCountWindow : LoadingBoxWindow
    {
        private readonly LoadingBoxWindowViewModel _viewModel;

        public LoadingBoxWithCountWindow(int count, string title)
        {
            // Set after the base constructor has run InitializeComponent.
            Title = title;
            _viewModel = new LoadingBoxWindowViewModel(count);
            DataContext = _viewModel;
        }

        /// <summary>
        /// One more item is done.
        /// </summary>
        public void SetRemainingCount()
        {
            _viewModel.RemainingCount++;
        }
    }
}
