/*
 * Builds the URL that asks the OM config service for the latest value of one config item.
 */
using SyreBex.Service;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// OM 配置服务的地址
    /// </summary>
    public class OmConfigHelper
    {
        /// <summary>
        /// 查询某个配置项最新值的地址：基地址 + /configserver/v1/hicloud/configs/{配置项}
        /// </summary>
        public static string BulidGetUrl(string baseUri, string configKey)
        {
            // Only the key is URL-encoded before it goes into the format, and baseUri is prepended
            // exactly as given.
            return baseUri + string.Format(InterfaceDescription.GetLatestConfig, EncoderHelper.UrlEncode(configKey));
        }
    }
}
