namespace SyreBex.Model.SqlTable.Main
{
    /// <summary>
    /// 上传任务数据模型，保存在 UploadTask 表
    /// </summary>
    public class UploadTask : CloudTask
    {
    }
}
