namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 从下载地址（网页、相册
    /// </summary>
    public class DownloadFromWeb : DownLoadHelper
    {
    }
}
