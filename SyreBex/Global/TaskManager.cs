/*
 * Runs queued transfer actions on the thread pool, in the order they were added. Add queues an
 * action, and Schedule starts the earliest waiting ones until the running count reaches the limit
 * set by Init. Each finished action leaves both the running set and the list, and raises
 * TaskCompelete if its task completed. Then Schedule runs again so the next waiting action starts.
 * One lock guards the list, the running set and the limit.
 */
using SyreBex.Common.Enum;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SyreBex.Global
{
    /// <summary>
    /// 一类传输任务的队列：按加入顺序在线程池上执行，同时最多 Init 给出的个数（0 为不执行）。
    /// 任务执行结束后离开队列，完成的任务发出 TaskCompelete
    /// </summary>
    public class TaskManager<T> where T : CloudTask
    {
        /// <summary>
        /// Each closed type T gets its own static instance, so each task type has its own queue and
        /// limit.
        /// </summary>
        private static readonly TaskManager<T> instance = new TaskManager<T>();

        private readonly object locker = new object();

        /// <summary>
        /// 排队和正在执行的任务
        /// </summary>
        private readonly List<ITaskAction<T>> taskList = new List<ITaskAction<T>>();
        private readonly HashSet<ITaskAction<T>> running = new HashSet<ITaskAction<T>>();
        /// <summary>
        /// Starts at 0, so nothing runs until Init gives a positive count.
        /// </summary>
        private int threadCount;

        public static TaskManager<T> Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 任务完成
        /// </summary>
        public event Action<ITaskAction<T>> TaskCompelete;

        /// <summary>
        /// 排队和正在执行的任务数
        /// </summary>
        public int TaskListCount
        {
            get
            {
                lock (locker)
                {
                    return taskList.Count;
                }
            }
        }

        /// <summary>
        /// 设置同时执行的任务数
        /// </summary>
        public void Init(int threadCount)
        {
            lock (locker)
            {
                this.threadCount = threadCount;
            }
            // After a raise, waiting actions start at once. After a lowering, running actions go
            // on, and new ones wait until the running count drops below the limit.
            Schedule();
        }

        /// <summary>
        /// 加入队列；已在队列中的任务不重复加入
        /// </summary>
        public void Add(ITaskAction<T> action)
        {
            lock (locker)
            {
                // The same action added twice stays in the list once.
                if (!taskList.Contains(action))
                {
                    taskList.Add(action);
                }
            }
            Schedule();
        }

        /// <summary>
        /// 移出队列。正在执行的任务要等它自己结束（暂停、取消由任务停止传输）
        /// </summary>
        public void Remove(ITaskAction<T> action)
        {
            lock (locker)
            {
                // A running action stays listed; Execute removes it when Run returns.
                if (!running.Contains(action))
                {
                    taskList.Remove(action);
                }
            }
        }

        /// <summary>
        /// 剩余云空间：总空间减已用空间，再减去其它正在执行的任务还要传的字节
        /// </summary>
        /// <param name="action">不计入的任务，为 null 时全部计入</param>
        public long GetLeaveSpace(ITaskAction<T> action)
        {
            long pending;
            lock (locker)
            {
                // Each other running task counts its unsent bytes, TotalLength minus Position: a
                // 100 MB task at 40 MB adds 60 MB.
                pending = running.Where(x => x != action).Sum(x => x.GetTask().TotalLength - x.GetTask().Position);
            }
            // Can be negative when the pending bytes exceed the free space.
            return ShareData.AllSpace - ShareData.UsedSpace - pending;
        }

        /// <summary>
        /// 向服务端查询空间后，剩余空间是否大于 UploadMinSpace
        /// </summary>
        public bool HasEnoughSpace()
        {
            // Blocks the calling thread until the space query has finished.
            DataTimingCheck.QuerySpaceAsync(true, false).Wait();
            return GetLeaveSpace(null) > ShareData.PcclientProperties.UploadMinSpace;
        }

        private void Schedule()
        {
            lock (locker)
            {
                // Starts at most threadCount minus the running count: a limit of 3 with 1 running
                // starts the next 2 waiting actions. ToList takes the batch before running is
                // modified.
                foreach (var action in taskList.Where(x => !running.Contains(x)).Take(threadCount - running.Count).ToList())
                {
                    // Marked running under the lock before it is queued, so a concurrent Schedule
                    // cannot start it twice.
                    running.Add(action);
                    ThreadPool.QueueUserWorkItem(_ => Execute(action));
                }
            }
        }

        private void Execute(ITaskAction<T> action)
        {
            try
            {
                action.Run();
            }
            catch (Exception ex)
            {
                // An exception from Run is only logged; the action is still removed and scheduling
                // goes on.
                LogHelper.WriteErrorLog(ex);
            }
            lock (locker)
            {
                running.Remove(action);
                taskList.Remove(action);
            }
            // Only a completed task raises the event, outside the lock; any other status just
            // leaves the queue.
            if (action.GetTask().TaskStatus == TaskStatus.Completed)
            {
                TaskCompelete?.Invoke(action);
            }
            // Hands the freed slot to the next waiting action.
            Schedule();
        }
    }
}
