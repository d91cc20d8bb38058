/*
 * Details of one drive file: its id, name, size, and md5 and sha256 digests.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 云盘文件详情
    /// </summary>
    public class DriveDownloadFileinfo
    {
        public string id;
        public string fileName;
        public long size;
        public string md5;
        public string sha256;
    }
}
