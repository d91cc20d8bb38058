/*
 * Base for the task lists. Tasks is the bound collection, filled at creation with every task
 * already in the shared cache, and Remove and ClearAll keep TotalCount and TotalSize in step with
 * it. A private collection subclass raises Cleared after a clear, and unless ClearAll is running,
 * that reloads the first page through the subclass's GetPageList. Every task added to Tasks is
 * subscribed to its Deleted event, so deleting a task removes it from the list and the cache. The
 * subclass builds the delete prompts, and the answer goes to ConfirmDelete.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 任务列表：Tasks 为显示的任务（创建时先放入缓存中已有的任务），TotalCount/TotalSize 为列表的
    /// 总数和总大小。Tasks 被清空时按 GetPageList 重新载入第一页（ClearAll 除外）；删除的任务从列表
    /// 和缓存中移除
    /// </summary>
    public abstract class BaseListViewModel<T, V> : BindableBase where T : CloudTaskViewModel<V> where V : CloudTask, new()
    {
        /// <summary>
        /// 每页任务数
        /// </summary>
        protected const int PageCount = 100;

        /// <summary>
        /// Guards Tasks across threads; subclasses take the same lock when they append pages.
        /// </summary>
        protected readonly object locker = new object();
        private int _totalCount;
        private long _totalSize;

        /// <summary>
        /// True only inside ClearAll, so the Cleared event does not reload a page into a list that
        /// is being emptied.
        /// </summary>
        private bool clearing;

        protected BaseListViewModel()
        {
            // The handlers are attached before Tasks is assigned and filled, so the cached tasks
            // added below also get their Deleted subscription.
            var tasks = new TaskCollection();
            tasks.CollectionChanged += Tasks_CollectionChanged;
            tasks.Cleared += Tasks_Cleared;
            Tasks = tasks;
            foreach (var task in CloudTaskCacheSource<T, V>.Instance)
            {
                Tasks.Add(task);
            }
        }

        public ObservableCollection<T> Tasks { get; private set; }

        public int TotalCount
        {
            get { return _totalCount; }
            set { SetProperty(ref _totalCount, value); }
        }

        public long TotalSize
        {
            get { return _totalSize; }
            set { SetProperty(ref _totalSize, value); }
        }

        public PromptModel PromptModel { get; } = new PromptModel();

        public string DeleteAllText { get; set; }

        public string DeleteSelectedText { get; set; }

        /// <summary>
        /// 填入删除提示中的任务类别文字，默认为空
        /// </summary>
        public string DownloadOrUpload { get; set; } = string.Empty;

        public void Add(T task)
        {
            lock (locker)
            {
                Tasks.Add(task);
            }
        }

        public void Insert(int index, T task)
        {
            lock (locker)
            {
                Tasks.Insert(index, task);
            }
        }

        /// <summary>
        /// 从列表和缓存中移除，在其中之一时总数和总大小减去它
        /// </summary>
        public void Remove(T task)
        {
            lock (locker)
            {
                // The non-short-circuit | makes both removals run, and the totals fall once if the
                // task was in either place. For example, a task with TotalLength 300 lowers
                // TotalCount by 1 and TotalSize by 300. A task in neither place leaves the totals
                // unchanged.
                if (Tasks.Remove(task) | CloudTaskCacheSource<T, V>.Instance.Remove(task))
                {
                    TotalCount -= 1;
                    TotalSize -= task.Task.TotalLength;
                }
            }
        }

        /// <summary>
        /// 清空列表和缓存
        /// </summary>
        public virtual void ClearAll()
        {
            lock (locker)
            {
                // While clearing is true, the Cleared event raised by Tasks.Clear skips the
                // reload. The cache is emptied before the list.
                clearing = true;
                CloudTaskCacheSource<T, V>.Instance.Clear();
                Tasks.Clear();
                clearing = false;
                TotalCount = 0;
                TotalSize = 0;
            }
        }

        /// <summary>
        /// 弹出删除确认，用户的选择交给 ConfirmDelete
        /// </summary>
        public void DeletePrompt(bool isAll)
        {
            SetPromptModel();
            PromptModel.Text = isAll ? DeleteAllText : DeleteSelectedText;
            // The instance is not kept here; ConfirmDelete is passed to it as the callback.
            new ShowBoxEventArgs(PromptModel, ConfirmDelete);
        }

        /// <summary>
        /// 为读出的任务创建视图模型，加到列表末尾
        /// </summary>
        protected void LoadMoreTask(List<V> tasks)
        {
            if (tasks == null)
            {
                return;
            }
            lock (locker)
            {
                foreach (var task in tasks)
                {
                    // T must have a public constructor taking a V; otherwise
                    // Activator.CreateInstance throws at runtime.
                    Tasks.Add((T)System.Activator.CreateInstance(typeof(T), task));
                }
            }
        }

        /// <summary>
        /// 载入 lastTask 之后的至多 pageCount 个任务（lastTask 为 null 时从头载入）
        /// </summary>
        protected abstract void GetPageList(V lastTask, int pageCount);

        protected abstract void SetPromptModel();

        protected abstract void ConfirmDelete(bool isdelete);

        private void Tasks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Removed tasks are unsubscribed, so a later Delete on them no longer reaches this
                // list.
                foreach (T task in e.OldItems)
                {
                    task.Deleted -= Task_Deleted;
                }
            }
            if (e.NewItems != null)
            {
                foreach (T task in e.NewItems)
                {
                    // Unsubscribing first keeps a single handler per task, even when the same task
                    // is added twice.
                    task.Deleted -= Task_Deleted;
                    task.Deleted += Task_Deleted;
                }
            }
        }

        private void Tasks_Cleared()
        {
            if (!clearing)
            {
                // lastTask null means loading from the start, up to PageCount (100) tasks.
                GetPageList(null, PageCount);
            }
        }

        private void Task_Deleted(CloudTaskViewModel<V> task)
        {
            // The cast holds because only items of Tasks, which are T, are ever subscribed.
            Remove((T)task);
        }

        /// <summary>
        /// 清空后（集合的变更通知已结束）发出 Cleared，此时可以重新载入
        /// </summary>
        private class TaskCollection : ObservableCollection<T>
        {
            public event System.Action Cleared;

            protected override void ClearItems()
            {
                // Cleared is raised after base.ClearItems, once the Reset notification has
                // finished, because ObservableCollection's reentrancy check can refuse changes
                // made from inside a CollectionChanged handler.
                base.ClearItems();
                Cleared?.Invoke();
            }
        }
    }
}
