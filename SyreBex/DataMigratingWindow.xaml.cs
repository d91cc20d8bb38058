using SyreBex.Controls;
using SyreBex.Interface;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// DataMigratingWindow.xaml 的交互逻辑：云盘数据正在迁移的提示，由主窗口打开和关闭
    /// </summary>
    public partial class DataMigratingWindow : CommonWindow, IClosed
    {
        private readonly DataMigratingWindowViewModel _viewModel;

        public DataMigratingWindow()
        {
            InitializeComponent();
            _viewModel = new DataMigratingWindowViewModel();
            DataContext = _viewModel;
        }

        /// <summary>
        /// The close button goes through the main window like the confirm button, so that it clears
        /// its mask and its hold on this window.
        /// </summary>
        public void ClosedWindow()
        {
            _viewModel.CloseWindowCommand.Execute(null);
        }
    }
}
