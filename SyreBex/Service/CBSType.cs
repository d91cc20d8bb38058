/*
 * Lists the request kinds sent to the cloud backup client servlet, each tagged by attributes with
 * an upload-log category and an interface path.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils;
using Newtonsoft.Json;
using SyreBex.Interface;
using SyreBex.Model;

namespace SyreBex.Service
{
    public enum CBSType
    {
        /// <summary>
        /// All three members share one path and one log category, so only the enum value (0, then
        /// implicit 1 and 2) tells them apart.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        GetCloudBackUpDeviceId = 0,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        GetCloudBackUpSMS,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/CloudBackup/ClientServlet")]
        GetCloudBackUpCallLog
    }
}
