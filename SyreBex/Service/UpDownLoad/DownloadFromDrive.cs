namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 下载云盘（drive）文件（加密分片或单一地址）
    /// </summary>
    public class DownloadFromDrive : DownLoadHelper
    {
    }
}
