namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 云相册 1.0 获取下载地址时的一个文件
    /// </summary>
    public class UrlSourceInfo
    {
        public string uniqueId;
        public string albumId;

        /// <summary>
        /// 0 为原始文件
        /// </summary>
        public int fileIdType;
        public string fileId;
        public string fileName;
    }
}
