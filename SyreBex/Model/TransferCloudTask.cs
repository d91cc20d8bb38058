
namespace SyreBex.Model
{
    /// <summary>
    /// 云盘中转任务数据模型
    /// </summary>
    public class TransferCloudTask : CloudTask
    {
    }
}
