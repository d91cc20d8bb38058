using System;
using SyreBex.Common.Enum;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// PC调用门户页面: the page module, the method of the page to call and its arguments.
    /// </summary>
    public class PCCallPortalEventArgs : EventArgs
    {
        public PCCallPortalEventArgs(ModuleType moduleType, string methodName, object[] arrParams)
        {
            ModuleType = moduleType;
            MethodName = methodName;
            ArrParams = arrParams;
        }

        public ModuleType ModuleType { get; private set; }

        public string MethodName { get; private set; }

        public object[] ArrParams { get; private set; }
    }
}
