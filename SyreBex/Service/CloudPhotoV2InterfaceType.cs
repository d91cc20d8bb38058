/*
 * Attaches a path and the gallery log category to each batch write kind. The three album kinds
 * share one path and the two media kinds share another, so only the member name carries the
 * operation.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 云相册2.0批量写操作类别（批量请求中每一项的 trace id 由它生成）
    /// </summary>
    public enum CloudPhotoV2InterfaceType
    {
        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/albums")]
        AlbumCreate = 0,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/albums")]
        AlbumUpdate,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/albums")]
        AlbumDelete,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/media")]
        MediaUpdate,

        [BaseUplogType(UpLogType = UpLogType.GalleryModuleLog)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudPhoto/v1/media")]
        MediaDelete
    }
}
