
namespace SyreBex.Model
{
    /// <summary>
    /// The steps of the update check, numbered in the order they run, from checking the version to
    /// downloading the package.
    /// </summary>
    public enum CurrentOperationType
    {
        /// <summary>
        /// 检查新版本
        /// </summary>
        CheckNewVersion = 0x00,

        /// <summary>
        /// 获取文件列表信息
        /// </summary>
        RequestGetFileListInfo = 0x01,

        /// <summary>
        /// 获取版本信息
        /// </summary>
        RequestGetChangeLogInfo = 0x02,

        /// <summary>
        /// 下载版本信息文件
        /// </summary>
        DownChangeLogFile = 0x03,

        /// <summary>
        /// 下载升级包
        /// </summary>
        DownUpdatePackage = 0x04,
    }

    /// <summary>
    /// Its values match the first three CurrentOperationType values; keep the two enums aligned.
    /// </summary>
    public enum QueryCMDID
    {
        CheckVersion = 0x00,

        GetFileListInfo = 0x01,

        GetChangeLogInfo = 0x02
    }

    /// <summary>
    /// Tells an automatic check apart from a manual one.
    /// </summary>
    public enum SelfCheckType
    {
        AutoCheck = 0x00,
        ManuCheck = 0x01
    }
}
