/*
 * Public fields rather than properties, holding one file's name, path, size, type and timestamp
 * text.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 通知门户页面的云盘文件信息
    /// </summary>
    public class CloudDiskFileInfo
    {
        public string name;
        public string path;
        public long blobSize;
        public string type;
        public string timeStamp;
    }
}
