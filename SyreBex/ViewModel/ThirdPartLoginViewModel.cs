using SyreBex.Common.Mvvm;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 第三方帐号登录窗口的视图模型
    /// </summary>
    public class ThirdPartLoginViewModel : BindableBase
    {
        /// <summary>
        /// 模型，登录窗口填入第三方登录页面的地址
        /// </summary>
        public ThirdPartLoginModel Model { get; } = new ThirdPartLoginModel();
    }
}
