/*
 * Maps each basic-service request to its path and its log category through two attributes attached
 * to the enum member; the member name is the request's identity, and it need not match the last
 * segment of its path.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 基础服务请求类别：基地址为 InterfaceDescription.BasicUrl，地址都在 /HiCloudUserFoundationService/PC 下
    /// </summary>
    public enum BasicType
    {
        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/HiCloudUserFoundationService/PC/getUserRegister")]
        getUserState = 0,

        /// <summary>
        /// The two unregister requests are the only ones logged under PCSLogOut; every other member
        /// here logs under PCSSync.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSLogOut)]
        [InterfaceDescriptionType(InterfaceAddress = "/HiCloudUserFoundationService/PC/userDeviceUnRegister")]
        UserDeviceUnRegister,

        [BaseUplogType(UpLogType = UpLogType.PCSLogOut)]
        [InterfaceDescriptionType(InterfaceAddress = "/HiCloudUserFoundationService/PC/pcUnRegisterResource")]
        PCUnRegisterResource,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/HiCloudUserFoundationService/PC/changeUserStatus")]
        ChangeUserStatus,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/HiCloudUserFoundationService/PC/userDeviceRegister")]
        UserDeviceRegister,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/HiCloudUserFoundationService/PC/sysConfInit")]
        SysConfInit
    }
}
