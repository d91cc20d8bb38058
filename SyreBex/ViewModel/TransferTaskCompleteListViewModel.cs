/*
 * Specializes the generic completed-task list for transfer-complete tasks. The only setup is
 * assigning the inherited trans field from the SaveManager singleton's transfer-complete store.
 */
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 传输完成列表（上传和下载）
    /// </summary>
    public class TransferTaskCompleteListViewModel : BaseCloudTaskCompleteListViewModel<TransferTaskCompleteViewModel, TransferCompleteCloudTask, TransferCompleteCloudTaskTrans>
    {
        public TransferTaskCompleteListViewModel()
        {
            trans = SaveManager.Instance.TransferCompleteCloudTaskTrans;
        }
    }
}
