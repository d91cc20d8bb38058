/*
 * Base for the in-progress transfer lists. It shows every task in the shared cache for its task
 * type and offers bulk start, pause and delete over that cache. In its constructor it subscribes
 * to TaskManager's completion event. A completed task is removed from the list and the cache, then
 * handed on through TaskToCompleteList so a completed list can take it. Bulk operations walk a
 * snapshot of the cache, so tasks that remove themselves while being deleted do not disturb the
 * loop.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Utils.Helpers;
using System;
using System.Linq;
using System.Windows;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 正在传输的任务列表：显示缓存中的全部任务。任务完成后离开列表并发出 TaskToCompleteList
    /// （第二个参数表示加入已完成列表；为 false 的完成的上传只删除任务行）
    /// </summary>
    public abstract class BaseCloudTaskListViewModel<T, V> : BaseListViewModel<T, V> where T : CloudTaskViewModel<V> where V : CloudTask, new()
    {
        private Visibility _loadingVisibility;

        protected BaseCloudTaskListViewModel()
        {
            // Each list instance subscribes once; from here on, TaskManager<V>.Instance holds a
            // reference to this list.
            TaskManager<V>.Instance.TaskCompelete += Instance_TaskCompelete;
        }

        /// <summary>
        /// 登录后从任务表载入任务期间显示载入中
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }

        public event Action<ITaskAction<V>, bool> TaskToCompleteList;

        /// <summary>
        /// 未完成且未在执行的任务排队执行
        /// </summary>
        public void StartAll(bool isAllStart)
        {
            LogHelper.WriteTraceLog(GetType().Name + " StartAll " + isAllStart);
            // Completed and Running tasks are skipped. Every other task, whether paused, waiting
            // or in error, is set to Waiting and queued. isAllStart only goes to the log.
            foreach (var task in CloudTaskCacheSource<T, V>.Instance.Where(x => x.Task.TaskStatus != TaskStatus.Completed && x.Task.TaskStatus != TaskStatus.Running))
            {
                task.StartToThreadPool();
            }
        }

        /// <summary>
        /// 等待中的任务（新加入或断网后等待的）排队执行
        /// </summary>
        public System.Threading.Tasks.Task StartAllWaitingAsync()
        {
            // This runs on the thread pool so the caller is not blocked. Only Waiting tasks are
            // picked, and StartToThreadPool sets them to Waiting again before adding them to
            // TaskManager.
            return System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var task in CloudTaskCacheSource<T, V>.Instance.Where(x => x.Task.TaskStatus == TaskStatus.Waiting))
                {
                    task.StartToThreadPool();
                }
            });
        }

        public void PauseAll(bool isAllPause)
        {
            // Every cached task gets Pause. In the base Pause, a task that is neither Waiting nor
            // Running only leaves the queue and keeps its status.
            foreach (var task in CloudTaskCacheSource<T, V>.Instance)
            {
                task.Pause(isAllPause);
            }
        }

        public System.Threading.Tasks.Task PauseAllAsync(bool isAllPause)
        {
            return System.Threading.Tasks.Task.Run(() => PauseAll(isAllPause));
        }

        /// <summary>
        /// 不经确认删除全部任务
        /// </summary>
        public void DeleteAllWithoutConfirm()
        {
            foreach (var task in CloudTaskCacheSource<T, V>.Instance)
            {
                // For a task shown in the list, Delete raises Deleted, and
                // BaseListViewModel.Remove then takes it out of the list and the cache. The
                // snapshot enumeration keeps this loop valid while that happens.
                task.Delete();
            }
        }

        /// <summary>
        /// 完成的任务离开列表
        /// </summary>
        protected virtual void OnTaskCompleted(T task)
        {
            Remove(task);
        }

        /// <summary>
        /// 显示缓存中尚未显示的任务
        /// </summary>
        protected override void GetPageList(V lastTask, int pageCount)
        {
            // The list lock keeps this fill from interleaving with Add or Remove. lastTask and
            // pageCount are ignored, so every cached task not yet in Tasks is appended.
            lock (locker)
            {
                foreach (var task in CloudTaskCacheSource<T, V>.Instance.Where(x => !Tasks.Contains(x)))
                {
                    Tasks.Add(task);
                }
            }
        }

        protected override void SetPromptModel()
        {
            // DownloadOrUpload is passed as the format argument, so one resource text serves every
            // list.
            DeleteAllText = string.Format(Application.Current.FindResource("ClearAllRecord") as string, DownloadOrUpload);
            DeleteSelectedText = string.Format(Application.Current.FindResource("ClearSelectedRecord") as string, DownloadOrUpload);
            PromptModel.Caption = Application.Current.FindResource("Prompt_Title") as string;
            PromptModel.BtnOkContent = Application.Current.FindResource("Prompt_ConfirmButton") as string;
            PromptModel.BtnCancelContent = Application.Current.FindResource("Prompt_CancelButton") as string;
        }

        protected override void ConfirmDelete(bool isdelete)
        {
            if (isdelete)
            {
                // When the prompt is cancelled, the tasks are left as they are.
                DeleteAllWithoutConfirm();
            }
        }

        private void Instance_TaskCompelete(ITaskAction<V> action)
        {
            // TaskManager<V> serves every task of type V, so a completed action that is not this
            // list's view model type is ignored.
            var task = action as T;
            if (task == null)
            {
                return;
            }
            // The task is removed before the event fires, so it is already gone from this list
            // when a completed list receives it. The flag is false only for DriveUpload tasks.
            OnTaskCompleted(task);
            // 登录载入任务时只有完成的网盘上传(CloudDiskUpload)保持完成，完成的云盘上传不留任务行
            TaskToCompleteList?.Invoke(action, action.GetTask().TaskType != TaskType.DriveUpload);
        }
    }
}
