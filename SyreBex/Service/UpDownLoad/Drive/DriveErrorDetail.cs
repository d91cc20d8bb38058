namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 一条出错原因，例如 SAME_FILENAME_NOT_ALLOWED、DATA_MIGRATING
    /// </summary>
    public class DriveErrorDetail
    {
        public string reason;
    }
}
