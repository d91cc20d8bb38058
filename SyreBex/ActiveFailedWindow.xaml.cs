/*
 * A plain dialog with no state of its own; its single button handler only closes it.
 */
using SyreBex.Controls;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// ActiveFailedWindow.xaml 的交互逻辑：激活云服务失败；关闭后激活窗口可以再试
    /// </summary>
    public partial class ActiveFailedWindow : CommonWindow
    {
        public ActiveFailedWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
