/*
 * Creates the third-party login window and binds it to a new ThirdPartLoginViewModel; the
 * code-behind adds nothing else.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// ThirdPartLoginWindow.xaml 的交互逻辑：在浏览器中打开第三方帐号的登录页面
    /// </summary>
    public partial class ThirdPartLoginWindow : CommonWindow
    {
        public ThirdPartLoginWindow()
        {
            InitializeComponent();
            DataContext = new ThirdPartLoginViewModel();
        }
    }
}
