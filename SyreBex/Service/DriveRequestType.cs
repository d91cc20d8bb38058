/*
 * Maps each drive request to its path template and log category through attributes; the member
 * name identifies the request, and several members share one path.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 云盘(drive)请求类别：基地址为 InterfaceDescription.SyncServerUrl。调用方给出 query 时地址取 query，
    /// 否则取成员上的接口地址
    /// </summary>
    public enum DriveRequestType
    {
        [BaseUplogType(UpLogType = UpLogType.PCSUpLoad)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/objects/uploadStart?fields=*")]
        PostUploadStart = 0,

        [BaseUplogType(UpLogType = UpLogType.PCSUpLoad)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/objects/{0}/obsAddress?")]
        GetObsAddress,

        [BaseUplogType(UpLogType = UpLogType.PCSUpLoad)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/objects/{0}/uploadComplete")]
        ObjectCreateComplete,

        [BaseUplogType(UpLogType = UpLogType.PCSUpLoad)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion")]
        CreateComplete,

        [BaseUplogType(UpLogType = UpLogType.PCSCreateFolder)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        CreateMetaData,

        [BaseUplogType(UpLogType = UpLogType.PCSUpLoad)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files/generateIds?count=1")]
        GenerateFileIds,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files/{0}/downloadAddress")]
        DriveDownloadAddress,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        DriveDownloadFileInfo,

        /// <summary>
        /// 分片下载地址
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/objects/{0}/obsAddress")]
        TianJi,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        GetFileMd5,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        GetRealDownloadFileList,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/files")]
        GetRealDownloadFilesInfo,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/about?fields=*")]
        GetDataMigratingInfo,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/about?fields=*")]
        GetRecycleRootVersion,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = InterfaceDescription.getsyncuserkey)]
        GetSyncUserKey,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = InterfaceDescription.getkeylist)]
        GetKeyList
    }
}
