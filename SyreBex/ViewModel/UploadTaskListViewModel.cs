/*
 * Keeps finished uploads visible in the upload manager list. OnTaskCompleted is overridden to do
 * nothing, and ClearAll both empties the list and deletes finished upload rows from the database.
 */
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using System.Linq;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 上传列表（上传管理器）：上传成功的任务留在列表中，全部成功后可以整体关闭（ClearAll）
    /// </summary>
    public class UploadTaskListViewModel : BaseCloudTaskListViewModel<UploadViewModel, UploadTask>
    {
        private bool _uploadingManagerVisibility;

        public bool UploadingManagerVisibility
        {
            get { return _uploadingManagerVisibility; }
            set { SetProperty(ref _uploadingManagerVisibility, value); }
        }

        /// <summary>
        /// 上传成功的任务数
        /// </summary>
        public int TransferWindowTitleSuccessedCount
        {
            // Counted afresh from the shared cache on every read. No change notification is raised
            // here when the count changes.
            get { return CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Count(x => x.IsSuccessed); }
        }

        /// <summary>
        /// 清空列表，并删除任务表中已完成的上传
        /// </summary>
        public override void ClearAll()
        {
            base.ClearAll();
            // The base list is cleared first, and the database delete starts afterwards. Its
            // result is not awaited here.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM UploadTask WHERE TaskStatus = 3");
        }

        /// <summary>
        /// 上传成功的任务留在列表中
        /// </summary>
        protected override void OnTaskCompleted(UploadViewModel task)
        {
        }
    }
}
