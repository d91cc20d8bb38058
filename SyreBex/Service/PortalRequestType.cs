/*
 * Attaches to the portal download-task query its upload-log type and its interface path on the
 * portal server.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 门户(pcclient)下载任务请求类别：基地址为 InterfaceDescription.PortalServerUrl
    /// </summary>
    public enum PortalRequestType
    {
        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/queryDownloadTask")]
        GetPortalFileId = 0
    }
}
