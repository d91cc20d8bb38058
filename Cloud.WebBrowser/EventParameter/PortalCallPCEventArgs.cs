using System;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 门户页面调用PC: Proxy names a class of the program's SyreBex.Portal.Business namespace,
    /// MethodName its method, ArrParams the arguments.
    /// </summary>
    public class PortalCallPCEventArgs : EventArgs
    {
        public PortalCallPCEventArgs(string proxy, string methodName, object[] arrParams)
        {
            Proxy = proxy;
            MethodName = methodName;
            ArrParams = arrParams ?? new object[0];
        }

        public string Proxy { get; private set; }

        public string MethodName { get; private set; }

        public object[] ArrParams { get; private set; }
    }
}
