using SyreBex.ViewModel;
using System;

namespace SyreBex.Controls
{
    /// <summary>
    /// MessageBoxWindow.xaml 的交互逻辑：消息框，内容与结果在 MessageBoxWindowViewModel 中（由 MessageBoxHelper 设置）
    /// </summary>
    public partial class MessageBoxWindow : CommonWindow
    {
        public MessageBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// However the box closes (a button, its close button), the view model settles the result.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            (DataContext as MessageBoxWindowViewModel)?.Closed();
            base.OnClosed(e);
        }
    }
}
