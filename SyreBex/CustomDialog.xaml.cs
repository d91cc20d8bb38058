/*
 * A window whose only code binds a new CustomDialogViewModel as its data context, so its behaviour
 * comes from that view model.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// CustomDialog.xaml 的交互逻辑：云空间已满，确定时打开购买空间窗口
    /// </summary>
    public partial class CustomDialog : CommonWindow
    {
        public CustomDialog()
        {
            InitializeComponent();
            DataContext = new CustomDialogViewModel();
        }
    }
}
