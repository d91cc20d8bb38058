namespace SyreBex.Common.Enum
{
    public enum DefaultSystemAlbumType
    {
        /// <summary>
        /// None is 0, the default of an unset field, so it means no system album. Every other
        /// member has an explicit number and keeps it if members are reordered. Add a new album
        /// type with a fresh number instead of reusing one.
        /// </summary>
        None = 0,
        /// <summary>
        /// 图片
        /// </summary>
        Pictures = 1,
        /// <summary>
        /// 最近添加
        /// </summary>
        RecentlyUpload = 2,
        /// <summary>
        /// 所有图片
        /// </summary>
        AllPictures = 3,
        /// <summary>
        /// 所有视频
        /// </summary>
        AllVideos = 4,
        /// <summary>
        /// 收藏的图片
        /// </summary>
        Favorite = 5,
        /// <summary>
        /// 本地增加的相册
        /// </summary>
        LocalAdd = 6,
        /// <summary>
        /// 云空间照片
        /// </summary>
        Photo = 7,
        /// <summary>
        /// 截屏
        /// </summary>
        ScreenShots = 8,
        /// <summary>
        /// 最近删除相册。
        /// </summary>
        RecentlyDeleted = 9,
        /// <summary>
        /// 蓝牙
        /// </summary>
        Bluetooth = 10,
        /// <summary>
        /// 华为分享
        /// </summary>
        GalvorioShare = 11,
        /// <summary>
        /// 荣耀分享
        /// </summary>
        HONORShare = 12,
        /// <summary>
        /// WLAN直连
        /// </summary>
        WLANDiirect = 13,
        /// <summary>
        /// 杂志锁屏
        /// </summary>
        MagazineUnlock = 14
    }
}
