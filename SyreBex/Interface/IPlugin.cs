using SyreBex.Common.Enum;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace SyreBex.Interface
{
    /// <summary>
    /// 主窗口按模块加载的插件（例如相册插件的 MainPlugin）
    /// </summary>
    public interface IPlugin : IDisposable
    {
        /// <summary>
        /// 进入模块前的准备；返回 false 时不显示模块
        /// </summary>
        Task<bool> EnterModuleHandle();

        /// <summary>
        /// 模块的界面；没有可显示的内容时为 null
        /// </summary>
        Control GetMainControl();

        ModuleType GetModuleType();

        /// <summary>
        /// 界面显示后调用
        /// </summary>
        void Loaded();
    }
}
