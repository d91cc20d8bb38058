/*
 * Holds the shared values the rest of the program reads: album IDs and device album paths, cache
 * sub-folder paths, window and album-list width thresholds, storage limits, file-format lists, and
 * process and folder names. The string constants are the building blocks of the static arrays and
 * the dictionary further down. Those mix them with names made by calling ToString on
 * DefaultSystemAlbumType members, which yields the member name, such as "Pictures". One album
 * string can therefore be checked against several lists: "default-album-3" sits in the system-ID
 * list, the cannot-upload list and the cannot-move list. Static fields are initialized in text
 * order when the type is first used. The dictionary's initializer calls Add for each pair, so a
 * repeated key would throw during that step and surface as a TypeInitializationException. The
 * arrays are public, non-readonly fields, so an element written through one reference is seen by
 * every reader.
 */
using System;
using System.Collections.Generic;

namespace SyreBex.Common
{
    /// <summary>
    /// 定义全局常量描述类
    /// </summary>
    public class GlobalConstDescription
    {
        /// <summary>
        /// 系统相册标头
        /// </summary>
        public const String DEFAULEALBUM_HEADER = "default-album";

        /// <summary>
        /// 系统相册（相机）
        /// </summary>
        public const String DEFAULEALBUM_PHOTO = "default-album-1";

        /// <summary>
        /// 系统相册（屏幕截图）
        /// </summary>
        public const String DEFAULEALBUM_SCREENSHOTS = "default-album-2";

        /// <summary>
        /// 系统相册（最近删除）
        /// </summary>
        public const String DEFAULEALBUM_RECENTLYDELETED = "default-album-3";

        /// <summary>
        /// 系统相册（所有视频）
        /// </summary>
        public const String DEFAULEALBUM_ALLVIDEOS = "default-album-virtual-video";

        /// <summary>
        /// 系统相册（我的收藏）
        /// </summary>
        public const String DEFAULEALBUM_MYFAVORITES = "default-album-virtual-favorite";

        /// <summary>
        /// 系统相册（蓝牙）
        /// </summary>
        public const String DEFAULEALBUM_LPATH_BLUETHOOTH = "/bluetooth";

        /// <summary>
        /// 系统相册（Galvorio Share）
        /// </summary>
        public const String DEFAULEALBUM_LPATH_HUAWEISHARE = "/Galvorio Share";

        /// <summary>
        /// 系统相册（Honor Share）
        /// </summary>
        public const String DEFAULEALBUM_LPATH_HONORSHARE = "/HONOR Share";

        /// <summary>
        /// 系统相册（WLAN Direct)
        /// </summary>
        public const String DEFAULEALBUM_LPATH_WLANDIRECT = "/WLAN Direct";

        /// <summary>
        /// 设备相册（杂志锁屏）
        /// </summary>
        public const String PHONEALBUM_LPATH_MAGAZINEUNLOCK = "/Galvorio/MagazineUnlock";

        /// <summary>
        /// 微信相册
        /// </summary>
        public const String PHONEALBUM_LPATH_WEIXIN = "/tencent/MicroMsg/WeiXin";

        /// <summary>
        /// 微博相册
        /// </summary>
        public const String PHONEALBUM_LPATH_WEIBO = "/sina/weibo/weibo";

        /// <summary>
        /// 缩略图缓存目录
        /// </summary>
        public const String CACHETHUMBNAILRELATEDPATH = @"\Thumbnail";

        /// <summary>
        /// 缩略图zip包缓存目录
        /// </summary>
        public const String CACHELCDTHUMBNAILRELATEDPATH = @"\LcdThumbNail";

        /// <summary>
        /// 应用原图缓存目录
        /// </summary>
        public const String CACHEORIGINALIMAGESRELATEDPATH = @"\OriginalImages";

        /// <summary>
        /// 窗体宽度临界值（1000）
        /// </summary>
        public const Double WINDOWWIDTHNODE1 = 1000D;

        /// <summary>
        /// 窗体宽度临界值（1400）
        /// </summary>
        public const Double WINDOWWIDTHNODE2 = 1400D;

        /// <summary>
        /// 相册列表临界值（180）
        /// </summary>
        public const Double ALBUMLISTWIDTHNODE1 = 180D;

        /// <summary>
        /// 相册列表临界值（200）
        /// </summary>
        public const Double ALBUMLISTWIDTHNODE2 = 200D;

        /// <summary>
        /// 相册列表临界值（240）
        /// </summary>
        public const Double ALBUMLISTWIDTHNODE3 = 240D;

        /// <summary>
        /// 可用存储空间不足时禁止同步
        /// </summary>
        public const Double WARNNOTENOUGHUSERSTORAGE = 16106127.36D;

        /// <summary>
        /// 下载目录剩余空间不足
        /// </summary>
        public const Int64 WARNDOWNLOADFOLDERSTORAGE = 1073741824L;

        /// <summary>
        /// 相册名校验字符串
        /// </summary>
        public const String ALBUMNAMEVALIDATESTRING = " \" . \\ / : * ? < > | [ ] { }";

        /// <summary>
        /// 传输提示气泡数字最大值
        /// </summary>
        public const Int32 TRANSFERBUBBLEMAXCOUNT = 9999;

        /// <summary>
        /// 从云空间正式版发布的年份
        /// </summary>
        public const Int32 CLOUTSUITEFORMALYEAR = 2019;

        /// <summary>
        /// 提醒清理系统盘空间不超过200MB
        /// </summary>
        public const Int32 SYSTEMDISKFREELIMITSPACE = 200;

        /// <summary>
        /// 缩略图LCD切图警戒值200M
        /// </summary>
        public const Int64 THUMBNAILLCDWARNNINGSIZE = 200L;

        /// <summary>
        /// 同步路径最大长度不得超过100
        /// </summary>
        public const Int64 SYNCPATHMAXLENGTH = 100L;

        /// <summary>
        /// 应用命名空间
        /// </summary>
        public const String AppName = "Cloud";

        /// <summary>
        /// 命名空间
        /// </summary>
        public const String NAMESPACENAME = "SyreBex";

        /// <summary>
        /// 进程名称（云盘）
        /// </summary>
        public const String PROCESSNAME = "GALVORIO Cloud";

        /// <summary>
        /// 同步至桌面文件夹
        /// </summary>
        public const String DESKTOPFOLDERNAME = "From：Desktop";

        /// <summary>
        /// 同步至文档文件夹
        /// </summary>
        public const String DOCUMENTSFOLDERNAME = "From：Documents";

        /// <summary>
        /// 云空间中文快捷方式名称
        /// </summary>
        public const string HUAWEICLOUDINK = "云空间.lnk";

        /// <summary>
        /// 云空间英文快捷方式名称
        /// </summary>
        public const string HUAWEICLOUDINKEN = "Cloud.lnk";

        /// <summary>
        /// 云空间开机启动参数
        /// </summary>
        public const string AUTOSETUP = "/background";

        //应用程序目录名
        public const string AppNamePath = "GalvorioCloud";

        /// <summary>
        /// A bare name with no separator or extension, unlike the cache paths above, which carry a
        /// leading backslash. It begins with the same text as AppNamePath and DirName, but each is
        /// its own literal, so renaming one leaves the others unchanged.
        /// </summary>
        public const string AppDrivelogName = "GalvorioDriveLog";
        /// <summary>
        /// Holds the same text as AppName, "Cloud", yet the two are separate constants and can
        /// drift apart if only one is edited. Because both are const, their values are copied into
        /// every assembly that reads them at compile time, so a change takes effect there only
        /// after those assemblies are rebuilt.
        /// </summary>
        public const string CacheAppName = "Cloud";
        /// <summary>
        /// An English name containing a space, while syncDiskName below holds a Chinese name and,
        /// being static rather than const, can be reassigned at run time. Code that builds command
        /// lines or paths from this value must keep the space intact.
        /// </summary>
        public const String SyncDiskEnName = "Galvorio Drive";
        /// <summary>
        /// A single folder name with no slash. Unlike the device album paths above, which start
        /// with "/", it carries no separator, so anything joining it to a parent path has to supply
        /// one.
        /// </summary>
        public const String DirName = "Galvorio";
        /// <summary>
        /// Process names here, like SyncFileProcessName below, are given without ".exe".
        /// System.Diagnostics.Process.GetProcessesByName matches names in that form. The two path
        /// formats around them add ".exe" themselves when formatted.
        /// </summary>
        public const String SyncFileThumbnailProcessName = "SyncFileThumbnail";
        /// <summary>
        /// Composite format: {0} is joined straight to "GalvorioSyncFile" with no separator, so it
        /// must already end in a backslash. With {0}="C:\App\", {1}="x" and {2}="SyncFile" the
        /// result is "C:\App\GalvorioSyncFile\x\SyncFile.exe".
        /// </summary>
        public const string SyncFileSyncPath = @"{0}GalvorioSyncFile\{1}\{2}.exe";
        /// <summary>
        /// Unlike SyncFileSyncPath, this format inserts its own backslash between {0} and {1}, so
        /// {0} is given without a trailing one. With {0}="C:\App" and {1}="SyncFile" the result is
        /// "C:\App\SyncFile.exe". With {0}="C:\App\" it would be "C:\App\\SyncFile.exe", with two
        /// backslashes.
        /// </summary>
        public const string SyncFileSyncPathRelease = @"{0}\{1}.exe";

        /// <summary>
        /// Holds the same text used as the file-name argument in the path examples. Passed as {2}
        /// to SyncFileSyncPath or as {1} to SyncFileSyncPathRelease, it yields a file named
        /// "SyncFile.exe".
        /// </summary>
        public const string SyncFileProcessName = "SyncFile";

        /// <summary>
        /// A static field rather than a const, so it is read at run time and any reassignment is
        /// seen by every later reader in the process. Its initial value is Chinese text, while
        /// SyncDiskEnName above is the fixed English name.
        /// </summary>
        public static String syncDiskName = "示例云盘";

        /// <summary>
        /// 默认相册英文（系统相册）
        /// </summary>
        public static String[] CANNOTEDITALBUMNAMEKEY =
        {
            SyreBex.Common.Enum.DefaultSystemAlbumType.MagazineUnlock.ToString()
        };

        /// <summary>
        /// 设备相册路径（用于判断是否可删除文件）
        /// </summary>
        public static String[] DICPHONEALBUMLPATHS = {
            GlobalConstDescription.DEFAULEALBUM_LPATH_BLUETHOOTH,
            GlobalConstDescription.DEFAULEALBUM_LPATH_HUAWEISHARE,
            GlobalConstDescription.DEFAULEALBUM_LPATH_HONORSHARE,
            GlobalConstDescription.PHONEALBUM_LPATH_MAGAZINEUNLOCK,
            GlobalConstDescription.DEFAULEALBUM_LPATH_WLANDIRECT };

        /// <summary>
        /// 设备相册（微信等允许重命名文件的相册）
        /// </summary>
        public static string[] DICPHONEALBUMLPATHSCANRENAME = {
            GlobalConstDescription.PHONEALBUM_LPATH_WEIXIN,
            GlobalConstDescription.PHONEALBUM_LPATH_WEIBO};

        /// <summary>
        /// 系统相册ID定义
        /// </summary>
        public static String[] DEFAULTSYSTEMALBUMIDS = {            
            SyreBex.Common.Enum.DefaultSystemAlbumType.Pictures.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.RecentlyUpload.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.AllPictures.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.AllVideos.ToString(),
            GlobalConstDescription.DEFAULEALBUM_PHOTO, //"default-album-1",
            GlobalConstDescription.DEFAULEALBUM_SCREENSHOTS, //"default-album-2",
            GlobalConstDescription.DEFAULEALBUM_MYFAVORITES,//"default-album-virtual-favorite"
            SyreBex.Common.Enum.DefaultSystemAlbumType.Favorite.ToString(),
            GlobalConstDescription.DEFAULEALBUM_LPATH_BLUETHOOTH, // "/bluetooth",
            GlobalConstDescription.DEFAULEALBUM_LPATH_HUAWEISHARE, //"/Galvorio Share",
            GlobalConstDescription.DEFAULEALBUM_LPATH_HONORSHARE,  // "/HONOR Share",
            GlobalConstDescription.DEFAULEALBUM_LPATH_WLANDIRECT,  //"/WLAN Direct",
            GlobalConstDescription.DEFAULEALBUM_RECENTLYDELETED, //"default-album-3",

};

        /// <summary>
        /// 系统相册（用于判断是否可创建编辑相册）
        /// </summary>
        public static String[] DEFAULTSYSTEMALBUMLPATHS = {
            GlobalConstDescription.DEFAULEALBUM_LPATH_BLUETHOOTH, // "/bluetooth",
            GlobalConstDescription.DEFAULEALBUM_LPATH_HUAWEISHARE, //"/Galvorio Share",
            GlobalConstDescription.DEFAULEALBUM_LPATH_HONORSHARE,  // "/HONOR Share",
            GlobalConstDescription.DEFAULEALBUM_LPATH_WLANDIRECT  //"/WLAN Direct",
        };

        /// <summary>
        /// 系统相册映射字典
        /// </summary>
        public static Dictionary<String, SyreBex.Common.Enum.DefaultSystemAlbumType> DICDEFAYLTSYSTEMALBUMSIGH = new Dictionary<String, SyreBex.Common.Enum.DefaultSystemAlbumType>
        {
            { SyreBex.Common.Enum.DefaultSystemAlbumType.Pictures.ToString(), SyreBex.Common.Enum.DefaultSystemAlbumType.Pictures },
            { GlobalConstDescription.DEFAULEALBUM_PHOTO, SyreBex.Common.Enum.DefaultSystemAlbumType.Photo},
            { GlobalConstDescription.DEFAULEALBUM_SCREENSHOTS, SyreBex.Common.Enum.DefaultSystemAlbumType.ScreenShots},
            { GlobalConstDescription.DEFAULEALBUM_MYFAVORITES, SyreBex.Common.Enum.DefaultSystemAlbumType.Favorite},
            { GlobalConstDescription.DEFAULEALBUM_RECENTLYDELETED, SyreBex.Common.Enum.DefaultSystemAlbumType.RecentlyDeleted},
            { GlobalConstDescription.DEFAULEALBUM_LPATH_BLUETHOOTH, SyreBex.Common.Enum.DefaultSystemAlbumType.Bluetooth},
            { GlobalConstDescription.DEFAULEALBUM_LPATH_HUAWEISHARE, SyreBex.Common.Enum.DefaultSystemAlbumType.GalvorioShare},
            { GlobalConstDescription.DEFAULEALBUM_LPATH_HONORSHARE, SyreBex.Common.Enum.DefaultSystemAlbumType.HONORShare},
            { GlobalConstDescription.DEFAULEALBUM_LPATH_WLANDIRECT, SyreBex.Common.Enum.DefaultSystemAlbumType.WLANDiirect}
        };

        /// <summary>
        /// 默认不可上传相册ID
        /// </summary>
        public static String[] CANNOTUPLOADSYSTEMALBUMIDS = {
            SyreBex.Common.Enum.DefaultSystemAlbumType.Pictures.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.RecentlyUpload.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.AllPictures.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.AllVideos.ToString(),
            GlobalConstDescription.DEFAULEALBUM_RECENTLYDELETED, //"default-album-3",
            SyreBex.Common.Enum.DefaultSystemAlbumType.Favorite.ToString()
        };

        /// <summary>
        /// 默认不可操作相册ID
        /// </summary>
        public static String[] CANNOTMOVESYSTEMALBUMIDS = {
            SyreBex.Common.Enum.DefaultSystemAlbumType.AllPictures.ToString(),
            SyreBex.Common.Enum.DefaultSystemAlbumType.AllVideos.ToString(),
            GlobalConstDescription.DEFAULEALBUM_RECENTLYDELETED, //"default-album-3",
            SyreBex.Common.Enum.DefaultSystemAlbumType.Favorite.ToString()
        };

        /// <summary>
        /// 英文月份缩写
        /// </summary>
        public static String[] MONTHS_EN = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        /// <summary>
        /// 图片上传支持格式
        /// </summary>
        public static String[] UPLOADIMAGEFORMAT = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".heic" };
        /// <summary>
        /// Holds the same extensions as UPLOADVIDEOFORMAT below except ".m4v": eight entries
        /// against nine. A ".m4v" file therefore passes a check against the upload list but not
        /// against this one. All entries are lower-case with a leading dot. Array.IndexOf and
        /// Enumerable.Contains compare strings case-sensitively by default, so an extension such as
        /// ".MP4" matches only after it has been lowered first.
        /// </summary>
        public static String[] FeedBackUPLOADVIDEOFORMAT = { ".mp4", ".3g2", ".3gp", ".asf", ".avi", ".mkv", ".mov", ".wmv" };
        /// <summary>
        /// 视频上传支持格式
        /// </summary>
        public static String[] UPLOADVIDEOFORMAT = { ".mp4", ".3g2", ".3gp", ".asf", ".avi", ".m4v", ".mkv", ".mov", ".wmv" };

        /// <summary>
        /// 应用可用语言
        /// </summary>
        public static String[] LANGUAGE = { "en-us", "zh-cn" };
    }
}
