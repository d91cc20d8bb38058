/*
 * Names the services whose base addresses ServerConfigHelper reads. Each member's name is the
 * appSettings key.
 */
namespace SyreBex.Utils
{
    /// <summary>
    /// 服务地址类别：每个成员对应配置文件 appSettings 中同名的键（新域名地址的键带 _NEW 后缀）
    /// </summary>
    public enum ServiceAddressEnum
    {
        /// <summary>
        /// GetServerAddress builds the key from the member's name, so renaming a member changes
        /// which config key is read, while reordering members changes only their numeric values.
        /// </summary>
        GRSSERVER,
        GRSBAKSERVER,
        GRSBAKSERVER1,
        CASBASE,
        ASBASE,
        PORTALBASE,
        BASICBASE,
        NSPBASE,
        CLOUDPHOTOBASE,
        BUSINESSBASE,
        FEEDBACKANNEXBASE,
        FEEDBACKWITHANNEXBASE,
        FEEDBACKLOGBASE,
        AGREEMENTBASE,
        GWBASE,
        GOPENUSERBASE,
        HUAWEICLUB,
        CONSUMER,
        CBS,
        PIMDS,
        CONFIGBASIC,
        OPERQRTSERVERID,
        FAMILYSHARESERVER,
        CONSUMERSERVERID,
        SYNCSERVERBASE,
        CLOUDPHOTOV2,
        USERINFORMATIONSERVICE,
        HELPANDSERVICEBASE,
        UBA,
        UPDATESERVER
    }
}
