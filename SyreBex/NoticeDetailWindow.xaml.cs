/*
 * Notice detail dialog: it gets a fresh NoticeDetailViewModel as its data context, and its button
 * only closes it.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// NoticeDetailWindow.xaml 的交互逻辑：通知详情，内容由主窗口填入 NoticeDetailViewModel
    /// </summary>
    public partial class NoticeDetailWindow : CommonWindow
    {
        public NoticeDetailWindow()
        {
            InitializeComponent();
            DataContext = new NoticeDetailViewModel();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
