/*
 * Lists finished transfer tasks of record type V, which are rows with TaskStatus 3, read from the
 * SQLite table named after V and paged newest-first by EndTime. Each instance subscribes to the
 * TaskManager<V> singleton's TaskCompelete event and removes a matching T row when that event
 * fires. The commands open the chosen items and, once the user confirms, clear the list and delete
 * the stored rows. Opening, clearing and deleting all run under the base class's `locker`, so they
 * never overlap one another.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel
{
    public abstract class BaseCloudTaskCompleteListViewModel<T, V, M> : BaseListViewModel<T, V>
                                where T : CloudTaskCompleteViewModel<V>
                                where V : CloudTask, new()
    {
        /// <summary>
        /// Passed to the database reader as ITransObject&lt;V&gt; to turn result rows into V; if M
        /// does not implement that interface, the `as` cast gives null.
        /// </summary>
        public M trans;

        public RelayCommand<object> OpenListCommand { get; set; }

        public BaseCloudTaskCompleteListViewModel()
        {
            // Subscribed in the constructor, so every instance gets completion events for all
            // tasks of type V from the shared singleton.
            TaskManager<V>.Instance.TaskCompelete += Instance_TaskCompelete;

            OpenListCommand = new RelayCommand<object>(OpenList);
        }

        protected override void SetPromptModel()
        {
            DeleteAllText = string.Format(Application.Current.FindResource("ClearAllRecord") as string, DownloadOrUpload);
            DeleteSelectedText = string.Format(Application.Current.FindResource("ClearSelectedRecord") as string, DownloadOrUpload);
            PromptModel.Caption = Application.Current.FindResource("Prompt_Title") as string;
            PromptModel.BtnOkContent = Application.Current.FindResource("CancelAllPrompt_OkButtonComplete") as string;
            PromptModel.BtnCancelContent = Application.Current.FindResource("Prompt_CancelButton") as string;
        }

        private void Instance_TaskCompelete(ITaskAction<V> action)
        {
            try
            {
                // The event fires for any ITaskAction<V>; only actions that are this list's row
                // type T are removed, and all others are ignored.
                if (!(action is T))
                {
                    return;
                }

                var task = (T)action;
                Remove(task);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void OpenList(object items)
        {
            lock (locker)
            {
                // `items` must be an IEnumerable<object>, such as a selected-items collection;
                // otherwise the cast gives null and the foreach throws.
                foreach (var item in items as IEnumerable<object>)
                {
                    var task = item as T;
                    if (task != null)
                    {
                        // Writes one log entry for each item that gets opened, so opening three
                        // selected rows logs three times.
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CheckAll_MessageProcess, OperateType.Reedit, 1, null, 0, OprTypeDelayedFlag.Delayed);
                        task.OpenCommand.Execute(null);
                    }
                }
            }
        }

        protected override void ConfirmDelete(bool isdelete)
        {
            if (isdelete)//点击删除单选框确认
            {
                lock (locker)
                {
                    // Empties the in-memory list before the stored rows are deleted, so the view
                    // clears at once.
                    ClearAll();
                    var sql = string.Format("delete from {0} where TaskStatus='3'", typeof(V).Name);
                    // TransferCloudTask is shown here as a combined view, so completed rows are
                    // deleted from the UploadTask and DownloadTask tables in two statements.
                    if (typeof(V).Name == "TransferCloudTask")
                    {
                        sql = string.Format("delete from {0} where TaskStatus='3';", "UploadTask") + string.Format(" delete from {0} where TaskStatus='3'", "DownloadTask");
                    }
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);
                    // The status value 1 records a confirmed clear-all and the 0 in the else
                    // branch records a cancelled one, each with the count as JSON.
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Operate_RemoveAll, OperateType.Delete, 1, "{\"num\":" + TotalCount + "}");
                }
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Operate_RemoveAll, OperateType.Delete, 0, "{\"num\":" + TotalCount + "}");
            }
        }

        /// <summary>
        /// Uses keyset paging: the first call (lastTask null) takes the newest pageCount rows, and
        /// each later call adds rows whose EndTime is at or before the last loaded task's, leaving
        /// out that task's id.
        /// </summary>
        protected override void GetPageList(V lastTask, int pageCount)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"select * from {typeof(V).Name} where TaskStatus=3");
            if (lastTask != null)
            {
                sb.Append($" and id <> {lastTask.Id}");
                // EndTime is written with millisecond precision as a quoted text value, so the
                // comparison keeps sub-second order.
                sb.Append($" and EndTime <= '{lastTask.EndTime.ToString("yyyy-MM-dd HH:mm:ss.fff")}'");
            }

            sb.Append($" order by EndTime desc limit {pageCount}");

            ITransObject<V> taskTrans = trans as ITransObject<V>;
            List<V> completeTasks = SQLiteDBHelper.Instance.ExecuteReaderList(sb.ToString(), taskTrans);
            LoadMoreTask(completeTasks);
        }
    }
}
