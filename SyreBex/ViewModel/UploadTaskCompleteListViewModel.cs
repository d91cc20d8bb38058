/*
 * Specializes the generic completed-task list for uploads. The constructor assigns the inherited
 * trans field from the SaveManager singleton's upload task store.
 */
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 已完成的上传列表
    /// </summary>
    public class UploadTaskCompleteListViewModel : BaseCloudTaskCompleteListViewModel<UploadTaskCompleteViewModel, UploadTask, UploadTaskTrans>
    {
        public UploadTaskCompleteListViewModel()
        {
            trans = SaveManager.Instance.UploadTaskTrans;
        }
    }
}
