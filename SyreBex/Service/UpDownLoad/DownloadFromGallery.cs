namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 下载云相册
    /// </summary>
    public class DownloadFromGallery : DownLoadHelper
    {
    }
}
