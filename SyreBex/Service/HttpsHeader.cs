/*
 * Builds the device and brand headers, which PCHttpRequest.SetHeaders copies into Headers before
 * every attempt.
 */
using System.Collections.Generic;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 每个接口请求都带的设备与品牌头
    /// </summary>
    public class HttpsHeader
    {
        /// <summary>
        /// 每次读取都新建，账号品牌取当前登录用户
        /// </summary>
        public static Dictionary<string, string> DefaultHeaders
        {
            get
            {
                // A new dictionary on each read lets callers change it freely. The account brand
                // is empty when no user is logged in, and the app brand is fixed at "1".
                return new Dictionary<string, string>
                {
                    { "x-hw-device-brand", OSHelper.GetBiosVendor() },
                    { "x-hw-device-manufacturer", OSHelper.GetBiosManufacturer() },
                    { "x-hw-account-brand-id", ShareData.UserInfo == null ? string.Empty : ShareData.UserInfo.Account_brand_id },
                    { "x-hw-app-brand-id", "1" }
                };
            }
        }
    }
}
