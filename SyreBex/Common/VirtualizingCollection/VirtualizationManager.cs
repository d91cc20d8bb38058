/*
 * Holds a process-wide queue of actions and a delegate that runs one action on the UI thread;
 * ProcessActions drains the queue through that delegate. IsInitialized reports whether the
 * delegate has been set.
 */
using System;
using System.Collections.Concurrent;

namespace SyreBex.Common.VirtualizingCollection
{
    /// <summary>
    /// 虚拟化集合的动作队列：排队的动作由主窗口的定时器在界面线程上依次执行
    /// </summary>
    public class VirtualizationManager
    {
        private static readonly VirtualizationManager instance = new VirtualizationManager();

        /// <summary>
        /// ConcurrentQueue keeps TryDequeue consistent if other threads use the queue at the same
        /// time.
        /// </summary>
        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

        private Action<Action> _uiThreadExcecuteAction;

        public static VirtualizationManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 已设置在界面线程上执行动作的方法
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// 在界面线程上执行一个动作的方法
        /// </summary>
        public Action<Action> UiThreadExcecuteAction
        {
            get { return _uiThreadExcecuteAction; }
            set
            {
                _uiThreadExcecuteAction = value;
                // Assigning null clears the flag again, so IsInitialized follows whether a
                // delegate is present.
                IsInitialized = value != null;
            }
        }

        /// <summary>
        /// 在界面线程上执行排队的全部动作
        /// </summary>
        public void ProcessActions()
        {
            Action action;
            // Runs until the queue is empty. Each action goes through the delegate, so
            // UiThreadExcecuteAction must be set before this runs with work queued.
            while (_actions.TryDequeue(out action))
            {
                UiThreadExcecuteAction(action);
            }
        }
    }
}
