namespace SyreBex.Model.CBS
{
    /// <summary>
    /// One stored file of an app backup. When isApkOrIcon is 0 the file lives in MK storage and
    /// mkFile describes it; when it is 1 the file is an APK or icon held outside MK.
    /// </summary>
    public class FileInfo
    {
        /// <summary>
        /// mk文件hash
        /// 当临时文件ID为0时，Hash 传入为空字符串
        /// </summary>
        public string hash { get; set; }

        /// <summary>
        /// mk文件名
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// mk文件的备份信息
        /// </summary>
        public MkFile mkFile { get; set; }

        /// <summary>
        /// 是否是apk或icon文件Apk_AppType_DATAUSR;
        /// 0:备份数据--MK
        /// 1:APK、icon  非MK存储
        /// </summary>
        public int isApkOrIcon { get; set; }

        /// <summary>
        /// 预留该字段暂不实现
        /// </summary>
        public string expand { get; set; }
    }
}
