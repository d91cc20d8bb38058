using System.Windows;

namespace SyreBex.Interface
{
    /// <summary>
    /// 登录窗口
    /// </summary>
    public interface ILogin
    {
        /// <summary>
        /// 第三方登录窗口，打开 url
        /// </summary>
        Window CreateThirdPartLoiginWindow(string url);
    }
}
