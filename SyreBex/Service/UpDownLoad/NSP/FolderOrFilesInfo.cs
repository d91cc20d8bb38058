namespace SyreBex.Service.UpDownLoad.NSP
{
    /// <summary>
    /// NSP 应答中的一个文件或文件夹
    /// </summary>
    public class FolderOrFilesInfo
    {
        public string name;

        /// <summary>
        /// 文件大小（字节），文本形式
        /// </summary>
        public string size;

        /// <summary>
        /// 下载地址
        /// </summary>
        public string sslUrl;
    }
}
