using SyreBex.ViewModel;
using System;

namespace SyreBex.Controls
{
    /// <summary>
    /// PopupDialogWindow.xaml 的交互逻辑：PopupDialogWindowViewModel 的弹出框，由 PopupDialogHelper 显示和关闭
    /// </summary>
    public partial class PopupDialogWindow : CommonWindow
    {
        public PopupDialogWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closed without a button (its close button): the view model picks the result.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            (DataContext as PopupDialogWindowViewModel)?.Close();
            base.OnClosed(e);
        }
    }
}
