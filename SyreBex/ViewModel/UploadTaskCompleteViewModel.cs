/*
 * Wraps one finished upload for the completed list. The generic base does all the work.
 */
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 已完成的上传任务
    /// </summary>
    public class UploadTaskCompleteViewModel : CloudTaskCompleteViewModel<UploadTask>
    {
        public UploadTaskCompleteViewModel(UploadTask task) : base(task)
        {
        }
    }
}
