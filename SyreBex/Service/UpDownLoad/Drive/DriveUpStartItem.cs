namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// uploadStart 返回的一个分片对象
    /// </summary>
    public class DriveUpStartItem
    {
        public string objectId;

        /// <summary>
        /// 分片大小（字节）
        /// </summary>
        public long length;
        public string synckey;
        public string time;
    }
}
