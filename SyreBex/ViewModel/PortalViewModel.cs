/*
 * Relays calls from the client to the portal page. PCCallPortal raises CallPortalRequest with the
 * method named as the module name, a dot, then methodName, and passes the given argument array
 * unchanged.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 客户端调用门户页面的方法
    /// </summary>
    public class PortalViewModel
    {
        /// <summary>
        /// 由门户控件执行的脚本调用（Method 为 模块.方法）
        /// </summary>
        public InteractionRequest<Notification> CallPortalRequest { get; } = new InteractionRequest<Notification>();

        public void PCCallPortal(ModuleType moduleType, string methodName, object[] arrParams)
        {
            CallPortalRequest.Raise(new Notification { Method = moduleType + "." + methodName, Parameter = arrParams });
        }
    }
}
