/*
 * Reads the current WinINet proxy settings through InternetQueryOption into an InternetProxyInfo,
 * and writes a network log line when a proxy address first appears.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    public class ProxyHelper
    {
        private const uint InternetOptionProxy = 38;
        /// <summary>
        /// True until a proxy address is seen. It is set to false after logging and back to true
        /// when a query returns no address, so the log line appears once for each run of
        /// consecutive calls that find a proxy.
        /// </summary>
        private static bool firstExcute = true;

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetQueryOption(IntPtr hInternet, uint dwOption, IntPtr lpBuffer,
            ref int lpdwBufferLength);

        public static InternetProxyInfo GetProxyInformation()
        {
            var bufferLength = 0;
            // This first call passes no buffer and is made only so bufferLength receives the
            // required size; its false return is expected and ignored.
            InternetQueryOption(IntPtr.Zero, InternetOptionProxy, IntPtr.Zero, ref bufferLength);
            var bufferPtr = IntPtr.Zero;
            try
            {
                bufferPtr = Marshal.AllocHGlobal(bufferLength);
                // The second call fills the buffer that was allocated at the reported size.
                if (InternetQueryOption(IntPtr.Zero, InternetOptionProxy, bufferPtr, ref bufferLength))
                {
                    var proxyInfo =
                        (InternetProxyInfo)Marshal.PtrToStructure(bufferPtr, typeof(InternetProxyInfo));
                    if (!string.IsNullOrEmpty(proxyInfo.ProxyAddress))
                    {
                        if (firstExcute)
                        {
                            LogHelper.WriteNetLog("Connect By Proxy Address");
                            firstExcute = false;
                        }
                    }
                    else
                    {
                        firstExcute = true;
                    }

                    return proxyInfo;
                }

                // The parameterless Win32Exception picks up the last Win32 error, which is
                // captured because the import sets SetLastError.
                throw new System.ComponentModel.Win32Exception();
            }
            finally
            {
                // The buffer is released on every path, including when the exception is thrown.
                if (bufferPtr != IntPtr.Zero) Marshal.FreeHGlobal(bufferPtr);
            }
        }
    }
}
