namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 门户下载任务中的云相册 1.0 文件
    /// </summary>
    public class PortalV1FielInfo
    {
        public string uniqueId;
        public string albumId;
    }
}
