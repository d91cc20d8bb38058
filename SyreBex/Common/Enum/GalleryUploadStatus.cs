/*
 * Upload status values numbered 0 to 6 in declared order, from NoStart through InsertDB.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图片上传状态
    /// </summary>
    public enum GalleryUploadStatus
    {
        NoStart,
        GetLocalPath,
        CreateThumbAndLcd,
        UploadThumb,
        UploadLcd,
        UploadImage,
        InsertDB
    }
}
