/*
 * Lists the album 1.0 commands, each carrying its log category and the shared path through
 * attributes.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 云相册1.0接口类别：所有成员共用一个 servlet（基地址 InterfaceDescription.CloudPhotoUrl），
    /// 由请求的 cmd 参数区分
    /// </summary>
    public enum CloudPhotoInterfaceType
    {
        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetDownLoadUrl = 0,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetUrl,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetFileInfo,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryAlbumFiles,

        /// <summary>
        /// QueryVersion is the only member logged under GalleryModuleLog; the other four are logged
        /// as downloads.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryVersion
    }
}
