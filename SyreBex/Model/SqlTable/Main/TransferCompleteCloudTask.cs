namespace SyreBex.Model.SqlTable.Main
{
    /// <summary>
    /// 已完成传输任务数据模型，保存在 TransferCompleteCloudTask 表
    /// </summary>
    public class TransferCompleteCloudTask : CloudTask
    {
    }
}
