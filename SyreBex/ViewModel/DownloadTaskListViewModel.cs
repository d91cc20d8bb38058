using SyreBex.Model.SqlTable.Main;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 正在下载的任务列表
    /// </summary>
    public class DownloadTaskListViewModel : BaseCloudTaskListViewModel<DownloadViewModel, DownloadTask>
    {
    }
}
