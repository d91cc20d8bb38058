namespace SyreBex.Model.SqlTable.Main
{
    /// <summary>
    /// 下载任务数据模型，保存在 DownloadTask 表
    /// </summary>
    public class DownloadTask : CloudTask
    {
    }
}
