/*
 * Names the three membership requests and gives each the same path and click log category, so only
 * the member name tells them apart.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 会员权益(商品)请求类别：基地址为 InterfaceDescription.BusinessUrl，都用 /cloudpay/user，由请求体的 cmd 区分
    /// </summary>
    public enum BusinessType
    {
        [BaseUplogType(UpLogType = UpLogType.CloudSpaceClick)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudpay/user")]
        GETUSERPACKAGE = 0,

        [BaseUplogType(UpLogType = UpLogType.CloudSpaceClick)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudpay/user")]
        QUERYORDERHISTORY,

        /// <summary>
        /// 各服务已用空间（cmd queryUserSpace）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.CloudSpaceClick)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudpay/user")]
        QUERYUSERSPACE
    }
}
