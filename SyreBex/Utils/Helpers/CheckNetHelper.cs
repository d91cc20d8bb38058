/*
 * Decides whether the client is online from the WinInet connection state plus two flags that
 * callers set from push and HTTP outcomes. While the last result was online, OnlineStatus uses a
 * cheap check that sends no request. Once it has reported offline, each read goes through
 * RetryConnection, which may send an HTTP GET to CheckNetUrl. The shared instance is created under
 * a double-checked lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SyreBex.Common.Enum;
using SyreBex.Global;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 网络环境检测
    /// </summary>
    public class CheckNetHelper
    {
        private static readonly Object locker = new object();
        private static CheckNetHelper instance = null;

        /// <summary>
        /// All three flags start true, so the first OnlineStatus read takes the cheap path.
        /// </summary>
        private bool httpStatus = true;
        private bool pushStatus = true;
        private bool onlineStatus = true;

        [DllImport("winInet.dll")]
        //表明是一个API，一个导入函数
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        //声明一个外部的函数InternetGetConnectedState
        //这个函数返回是否联网成功
        private const int INTERNET_CONNECTION_MODEM = 1;
        //本地系统使用调制解调器连接到Internet
        private const int INTERNET_CONNECTION_LAN = 2;
        //本地系统使用局域网连接到Internet

        public static CheckNetHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new CheckNetHelper();
                        }
                    }
                }
                return instance;
            }
        }

        public CheckNetHelper() { }

        public bool OnlineStatus
        {
            get
            {
                if (onlineStatus)
                {
                    // With the card up, this reports offline only when both pushStatus and
                    // httpStatus are false.
                    onlineStatus= CanConnection();//短链接状态检查，不用发http请求
                    return onlineStatus;
                }
               
                // Here httpStatus is ignored. For example, with pushStatus false, the result is
                // offline until the probe returns 200, even if httpStatus is true.
                onlineStatus= RetryConnection();//长链接状态降级，发http请求，适当增加网络一定恢复可以减少请求的概率
                return onlineStatus;
            }
        }

        /// <summary>
        /// On Windows, online only when WinInet reports a modem or LAN connection; a failed call or any
        /// other flag combination counts as offline. Other systems have no WinInet and count as online.
        /// </summary>
        private bool CheckNetworkCardStatus()
        {
            // 非 Windows 系统没有 WinInet，不查网卡，由推送/HTTP 状态和探测请求决定
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }
            int WinInetFlags = 0;
            if (!InternetGetConnectedState(ref WinInetFlags, 0))
            {
                // onlineStatus still holds the previous result, so the trace is written only when
                // the state goes from online to offline, not on every poll.
                if (onlineStatus)
                {
                    LogHelper.WriteTraceLog(ModuleType.General, UpLogType.General, this.GetType().ToString(), "CheckNetworkCardStatus", "LocalConnectionStatus--NoConnection");
                }
                return false;

            }

            //网卡连接正常判断条件
            if ((WinInetFlags & INTERNET_CONNECTION_MODEM) != 0)
            {
                return true;
            }
            //网卡连接正常判断条件
            if ((WinInetFlags & INTERNET_CONNECTION_LAN) != 0)
            {
                return true;
            }
            else
            {
                //其他情况关闭网络
                return false;
            }

        }

        /// <summary>
        /// 设置http状态
        /// </summary>
        /// <param name="status"></param>
        public void SetHttpStatus(bool status)
        {
            // Only a real change is stored and traced, so repeated reports of the same status add
            // no log lines.
            if (status != httpStatus)
            {
                httpStatus = status;
                LogHelper.WriteTraceLog(ModuleType.General, UpLogType.General, this.GetType().ToString(), "SetHttpStatus", new KeyValuePair<string, object>("HttpStatus", status));
            }
        }
         
        /// <summary>
        /// 设置推送状态
        /// </summary>
        /// <param name="status"></param>
        public void SetPushStatus(bool status)
        {
            if (status != pushStatus)
            {
                pushStatus = status;
                LogHelper.WriteTraceLog(ModuleType.General, UpLogType.General, this.GetType().ToString(), "SetPushStatus", new KeyValuePair<string, object>("PushStatus", status));
            }
        }

        // 是否可以联网,长连接丢失，增加网卡判断
        public bool CanConnection()
        {
            if (!CheckNetworkCardStatus())
            {
                return false;
            }
            // One working channel, push or HTTP, is enough to count as online.
            if (!pushStatus && !httpStatus)
            {
                return false;
            }
            return true;
        }

        //是否可以联网,长连接状态下，如果网卡在线，发http请求判断
        public bool RetryConnection()
        {
            if (!CheckNetworkCardStatus())
            {
                return false;
            }
            // When push is up, the probe is skipped entirely and the result is online.
            if (!pushStatus &&!CanConnection(ShareData.PcclientProperties.CheckNetUrl))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detect whether the network environment meets the conditions of HttpURLConnection GET request.
        /// </summary>
        /// <returns>Is meets the condition true is returned, instead return false.</returns>
        private static bool CanConnection(string Url)
        {
            bool ret=false;
            // The request carries the BIOS vendor, the manufacturer, the account brand id and a
            // fixed app brand id of "1" as headers.
            var req= (HttpWebRequest)WebRequest.Create(Url);
            req.Headers.Add("x-hw-device-brand", OSHelper.GetBiosVendor());
            req.Headers.Add("x-hw-device-manufacturer", OSHelper.GetBiosManufacturer());
            req.Headers.Add("x-hw-account-brand-id", ShareData.UserInfo.Account_brand_id);
            req.Headers.Add("x-hw-app-brand-id", "1");
            try
            {
            using (var rsp=req.GetResponse())
            {
            // Only status 200 counts as reachable. Other success codes return false, and error
            // statuses throw a WebException, which the catch turns into false.
            ret= ((HttpWebResponse)rsp).StatusCode==HttpStatusCode.OK?true:false;
            }
            }
            catch ( Exception e)
            {
                ret = false;
            }
            return ret;
        }
    }
}
