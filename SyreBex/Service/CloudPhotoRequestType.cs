/*
 * Maps each album 2.0 request to its path template and log category; members are told apart by
 * name, since some share a path.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 云相册2.0请求类别：基地址为 InterfaceDescription.CloudPhotoV2Url
    /// </summary>
    public enum CloudPhotoRequestType
    {
        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/about")]
        About = 0,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/about")]
        GetAbout,

        /// <summary>
        /// GetDownloadUrl and updataFek are the only members logged under PCSDownload. This
        /// template has one {0} slot and already carries a fields query, so any extra parameters
        /// must be joined with &amp; rather than ?.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/media/{0}?fields=attachments,status")]
        GetDownloadUrl,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/batch")]
        BatchRequest,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/media/{0}/assets/{1}/revisions/{2}")]
        updataFek,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/changes/getStartCursor")]
        GetStartCursor,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/changes")]
        GetChanges,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/albums")]
        GetAlbums,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/lock")]
        Lock,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/channels/stop")]
        ChannelStop
    }
}
