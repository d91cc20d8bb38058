/*
 * Lists the main window's page types as seventeen members, with implicit values 0 to 16 in
 * declaration order.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 主窗口页面类型
    /// </summary>
    public enum PageType
    {
        Index,
        Home,
        PersonalCloud,
        CloudDisk,
        Files,
        Up,
        Collection,
        Collection_Recycle,
        Gallery,
        GalleryLocal,
        MediaAlbum,
        Album,
        MoveToAlbum,
        TrashRecovery,
        SafeBox,
        PurchaseSpace,
        TVPACAPP
    }
}
