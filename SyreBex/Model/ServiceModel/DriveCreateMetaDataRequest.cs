/*
 * Metadata body for creating a drive folder; parentFolder is an array rather than a single value.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 创建文件夹请求体
    /// </summary>
    public class DriveCreateMetaDataRequest
    {
        public string description;
        public string fileName;
        public string mimeType;
        public string[] parentFolder;
    }
}
