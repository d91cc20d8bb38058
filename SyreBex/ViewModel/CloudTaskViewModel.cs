/*
 * Base view model for one transfer task. StartToThreadPool marks the task Waiting and queues it
 * with TaskManager<T>. TaskManager later calls Run on a worker thread, which proceeds only if the
 * task is still Waiting, calls the subclass's StartTask, adds the elapsed time and stores the
 * returned status. Pause, Delete and Stop all first take the task out of TaskManager's queue. Run
 * and Pause write the row back through Save, while Delete removes the row from the table named
 * after T and raises Deleted for the lists.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 一个传输任务的视图模型。StartToThreadPool 把任务交给 TaskManager 排队，轮到时在工作线程上
    /// 执行子类的 StartTask，按其返回的状态结束（完成、出错、暂停或等待），并把任务行写回任务表
    /// </summary>
    public abstract class CloudTaskViewModel<T> : BindableBase, ITaskAction<T> where T : CloudTask
    {
        protected T _task;
        private TaskException _taskException;
        private string _taskMessage;
        private bool _isSuccessed;

        protected CloudTaskViewModel(T task)
        {
            _task = task;
        }

        public T Task
        {
            get { return _task; }
        }

        public TaskException TaskException
        {
            get { return _taskException; }
            set { SetProperty(ref _taskException, value); }
        }

        /// <summary>
        /// 本次执行的过程记录
        /// </summary>
        public string TaskMessage
        {
            get { return _taskMessage; }
            set { SetProperty(ref _taskMessage, value); }
        }

        public bool IsSuccessed
        {
            get { return _isSuccessed; }
            set { SetProperty(ref _isSuccessed, value); }
        }

        /// <summary>
        /// 任务被删除，列表据此移除它
        /// </summary>
        public event Action<CloudTaskViewModel<T>> Deleted;

        public T GetTask()
        {
            return _task;
        }

        /// <summary>
        /// 排队执行
        /// </summary>
        public void StartToThreadPool()
        {
            // Waiting is set before queuing, because Run skips any task that is not Waiting when
            // its turn comes.
            _task.TaskStatus = TaskStatus.Waiting;
            TaskManager<T>.Instance.Add(this);
        }

        /// <summary>
        /// 由 TaskManager 在工作线程上调用；排队期间已暂停的任务不再执行
        /// </summary>
        public void Run()
        {
            // A task paused while queued has status Pause and is skipped here, as is one that is
            // already Running or Completed.
            if (_task.TaskStatus != TaskStatus.Waiting)
            {
                return;
            }
            _task.TaskStatus = TaskStatus.Running;
            TaskException = TaskException.None;
            var watch = Stopwatch.StartNew();
            var status = TaskStatus.Error;
            try
            {
                status = StartTask();
            }
            finally
            {
                // DisposeHelper runs even when StartTask throws; in that case the exception leaves
                // Run before the time and status are stored.
                DisposeHelper();
            }
            // RealTime accumulates across runs; for example, a 12.5 s run followed by a 3 s run
            // gives 15.5.
            _task.RealTime += watch.Elapsed.TotalSeconds;
            if (status == TaskStatus.Completed)
            {
                // On completion Position is set to TotalLength, whatever the last reported
                // position was.
                _task.Position = _task.TotalLength;
                _task.EndTime = DateTime.Now;
                IsSuccessed = true;
            }
            // Any status StartTask returns is stored as it is, including Waiting, Pause or Error.
            _task.TaskStatus = status;
            Save();
        }

        /// <summary>
        /// 暂停：移出队列；正在传输的任务由子类先停止传输。isPauseToWait 为 true 时状态为等待
        /// （例如断网后等待恢复），否则为暂停
        /// </summary>
        public virtual void Pause(bool isAllPause, bool isPauseToWait = false)
        {
            // Tasks in any status leave the queue, but only Waiting or Running ones are logged,
            // given a new status and saved.
            TaskManager<T>.Instance.Remove(this);
            if (_task.TaskStatus == TaskStatus.Waiting || _task.TaskStatus == TaskStatus.Running)
            {
                LogHelper.WriteTraceLog((isAllPause ? "PauseAll " : "Pause ") + _task.TransferId);
                // With isPauseToWait, a Waiting task stays Waiting but is no longer queued;
                // StartAllWaitingAsync queues it again.
                _task.TaskStatus = isPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                Save();
            }
        }

        /// <summary>
        /// 删除：移出队列，删除任务行，并通知列表移除
        /// </summary>
        public virtual void Delete()
        {
            TaskManager<T>.Instance.Remove(this);
            // The table name comes from typeof(T).Name, and TransferId is passed as a parameter
            // rather than placed in the SQL text.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("DELETE FROM {0} WHERE TransferId = @TransferId", typeof(T).Name),
                new[] { new SQLiteParameter("@TransferId", _task.TransferId) });
            Deleted?.Invoke(this);
        }

        /// <summary>
        /// 停止：移出队列
        /// </summary>
        public virtual void Stop()
        {
            TaskManager<T>.Instance.Remove(this);
        }

        /// <summary>
        /// 执行传输，返回结束时的状态
        /// </summary>
        protected abstract TaskStatus StartTask();

        /// <summary>
        /// 每次执行结束后释放传输对象
        /// </summary>
        protected virtual void DisposeHelper()
        {
        }

        /// <summary>
        /// 记录出错原因
        /// </summary>
        protected void Excepted(TaskException exception)
        {
            TaskException = exception;
            LogHelper.WriteTraceLog(_task.TaskType + ":" + _task.TransferId + " " + exception);
        }

        private void Save()
        {
            // The first of the three save objects that implements ITransObject<T> is used; when
            // none does, nothing is written.
            var trans = SaveManager.Instance.UploadTaskTrans as ITransObject<T> ?? SaveManager.Instance.DownloadTaskTrans as ITransObject<T> ??
                SaveManager.Instance.TransferCompleteCloudTaskTrans as ITransObject<T>;
            if (trans != null)
            {
                // The update SQL is built from the task's current fields, so the status and times
                // just set in Run or Pause are written.
                SQLiteDBHelper.Instance.FastExecuteItemAsync(trans.TransToUpdateSQL(_task), _task, trans);
            }
        }
    }
}
