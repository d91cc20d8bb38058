/*
 * Resolves the base address of a named service from appSettings in the application config file,
 * unless one in-process address overrides all of them.
 */
using System.Configuration;

namespace SyreBex.Utils
{
    /// <summary>
    /// 服务地址配置：各服务的基地址取自程序配置文件（SyreBex.exe.config）的 appSettings，不写死任何地址
    /// </summary>
    public static class ServerConfigHelper
    {
        /// <summary>
        /// 进程内指定的地址：设置后所有服务都指向它（如测试时本机的服务），优先于配置文件
        /// </summary>
        public static string OverrideAddress { get; set; }

        /// <summary>
        /// 取服务的基地址。isNewDomain 为 true 时读取带 _NEW 后缀的键（迁移后的新域名）；未配置时返回空串
        /// </summary>
        public static string GetServerAddress(ServiceAddressEnum service, bool isNewDomain = false)
        {
            // An empty override string counts as unset.
            if (!string.IsNullOrEmpty(OverrideAddress))
            {
                return OverrideAddress;
            }
            // For example, CASBASE with isNewDomain true reads the key "CASBASE_NEW".
            string key = service.ToString() + (isNewDomain ? "_NEW" : string.Empty);
            // A missing key gives an empty string rather than null.
            return ConfigurationManager.AppSettings[key] ?? string.Empty;
        }
    }
}
