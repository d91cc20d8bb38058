/*
 * Wraps one finished transfer task for the completed list. The generic base receives the task
 * unchanged and supplies all behaviour.
 */
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 传输完成列表中的任务
    /// </summary>
    public class TransferTaskCompleteViewModel : CloudTaskCompleteViewModel<TransferCompleteCloudTask>
    {
        public TransferTaskCompleteViewModel(TransferCompleteCloudTask task) : base(task)
        {
        }
    }
}
