/*
 * An abstract base that leaves every IPlugin member, Dispose included, to the subclass and adds no
 * behaviour of its own.
 */
using SyreBex.Common.Enum;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace SyreBex.Interface
{
    /// <summary>
    /// 插件基类
    /// </summary>
    public abstract class PluginBase : IPlugin
    {
        public abstract Task<bool> EnterModuleHandle();

        public abstract Control GetMainControl();

        public abstract ModuleType GetModuleType();

        public abstract void Loaded();

        public abstract void Dispose();
    }
}
