using SyreBex.Common.EventParameter;
using System;
using System.Reflection;

namespace SyreBex.Portal
{
    /// <summary>
    /// 门户页面调用PC: runs a portal page's call on a new instance of the class of
    /// SyreBex.Portal.Business that it names. A class or method the program does not have, or a
    /// call without arguments, does nothing.
    /// </summary>
    public static class PortalCaller
    {
        private const string BUSSINESS_PATH = "SyreBex.Portal.Business";

        public static void Call(PortalCallPCEventArgs e)
        {
            if (e != null)
            {
                //反射应用程序集中的类
                Type CallType = Assembly.GetExecutingAssembly().GetType(BUSSINESS_PATH + "." + e.Proxy);
                if (CallType != null)
                {
                    //获取方法
                    MethodInfo CallMethodInfo = CallType.GetMethod(e.MethodName);
                    //创建实例
                    object Instance = Activator.CreateInstance(CallType);
                    if (CallMethodInfo != null)
                    {
                        if (e.ArrParams.Length > 0)
                        {
                            CallMethodInfo.Invoke(Instance, e.ArrParams);
                        }
                    }
                }
            }
        }
    }
}
