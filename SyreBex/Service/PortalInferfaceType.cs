/*
 * Lists the portal client requests, each tagged with an upload-log category and an interface path.
 * Most paths sit under /pcclient, and ExportContacts is the exception. Several members share both
 * a path and a category, so the enum value is what tells them apart.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils;
using Newtonsoft.Json;
using SyreBex.Interface;
using SyreBex.Model;

namespace SyreBex.Service
{
    /// <summary>
    /// Members after QueryTask take implicit values 1 to 9, so inserting one in the middle
    /// renumbers everything after it.
    /// </summary>
    public enum PortalInferfaceType
    {
        /// <summary>
        /// QueryTask uses the None log category, unlike every other member here.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.None)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/querytask")]
        QueryTask = 0,

        [BaseUplogType(UpLogType = UpLogType.PCSGetPropertise)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/getproperties")]
        GetProperties,

        [BaseUplogType(UpLogType = UpLogType.PortalBILog)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/pushlog")]
        BIlog,

        [BaseUplogType(UpLogType = UpLogType.PCSRefreshtoken)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/refreshtoken")]
        RefreshToken,

        /// <summary>
        /// LogOut (4), LogoutUrl (7) and Logout (8) all use /pcclient/logout with the PCSLogOut
        /// category, so code telling them apart must compare the enum value itself.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSLogOut)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/logout")]
        LogOut,
        /// <summary>
        /// ExportContacts takes value 5 and is the only path under /contact rather than /pcclient.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSExportContact)]
        [InterfaceDescriptionType(InterfaceAddress = "/contact/exportContacts")]
        ExportContacts,
        /// <summary>
        /// PortalGetATByOuthCode takes value 6.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSGetAccessTokenByCode)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/getAccessTokenByCode")]
        PortalGetATByOuthCode,

        [BaseUplogType(UpLogType = UpLogType.PCSLogOut)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/logout")]
        LogoutUrl,

        [BaseUplogType(UpLogType = UpLogType.PCSLogOut)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/logout")]
        Logout,

        /// <summary>
        /// QueryUserSpace takes the last implicit value, 9, and uses the CloudSpaceClick category.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.CloudSpaceClick)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/queryuserspace")]
        QueryUserSpace
    }
}
