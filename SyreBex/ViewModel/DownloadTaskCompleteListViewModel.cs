/*
 * Completed download list. The shared completed-list base does the work, and this class only hands
 * it the save object for the download task table.
 */
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 已完成的下载列表
    /// </summary>
    public class DownloadTaskCompleteListViewModel : BaseCloudTaskCompleteListViewModel<DownloadTaskCompleteViewModel, DownloadTask, DownloadTaskTrans>
    {
        public DownloadTaskCompleteListViewModel()
        {
            trans = SaveManager.Instance.DownloadTaskTrans;
        }
    }
}
