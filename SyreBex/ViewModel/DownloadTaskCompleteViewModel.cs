/*
 * Completed download entry; all of its behaviour comes from CloudTaskCompleteViewModel.
 */
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 已完成的下载任务
    /// </summary>
    public class DownloadTaskCompleteViewModel : CloudTaskCompleteViewModel<DownloadTask>
    {
        public DownloadTaskCompleteViewModel(DownloadTask task) : base(task)
        {
        }
    }
}
