using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// WinINet 的 INTERNET_PROXY_INFO：代理类型、代理地址、不走代理的地址
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct InternetProxyInfo
    {
        /// <summary>
        /// 1 直连，3 使用代理
        /// </summary>
        public int AccessType;

        public string ProxyAddress;

        public string ProxyBypass;
    }
}
