/*
 * Shows a tips window bound to a new TipsViewModel. Its one handler closes the window when the
 * button is clicked.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// TipsWindow.xaml 的交互逻辑：导出结果提示，内容由调用方填入 TipsViewModel
    /// </summary>
    public partial class TipsWindow : CommonWindow
    {
        public TipsWindow()
        {
            InitializeComponent();
            DataContext = new TipsViewModel();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
