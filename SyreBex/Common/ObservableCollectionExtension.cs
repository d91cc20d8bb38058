using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace SyreBex.Common
{
    /// <summary>
    /// 自定义ObservableCollection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableCollectionExtension<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ObservableCollectionExtension() : base()
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="list"></param>
        public ObservableCollectionExtension(List<T> list) : base(list)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="collection"></param>
        public ObservableCollectionExtension(IEnumerable<T> collection) : base(collection)
        { }

        /// <summary>
        /// 消息提示
        /// </summary>
        public override event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// 暂停变更通知
        /// </summary>
        private bool _suppressNotification;

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Set only while a batch operation is running, so that each single Add or Remove
            // inside the batch raises no event. The batch ends with one Reset instead. The base
            // class still raises PropertyChanged for Count and the indexer on every item, because
            // that path is not suppressed here.
            if (_suppressNotification)
            {
                return;
            }
            // Copying the handler to a local keeps the null check and the calls on the same
            // delegate, even if a subscriber detaches in between.
            var collectionChanged = CollectionChanged;
            if (collectionChanged != null)
            {
                // The dispatcher is taken from the first subscriber whose target is a
                // DispatcherObject, usually a bound WPF control. If no such subscriber exists, it
                // stays null and every handler runs on the calling thread.
                var dispatcher = collectionChanged.GetInvocationList().Cast<System.Collections.Specialized.NotifyCollectionChangedEventHandler>().Select(nh => new { nh = nh, dpo = nh.Target as DispatcherObject }).Where(a => a.dpo != null).Select(a => a.dpo.Dispatcher).FirstOrDefault();
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    // Invoke is synchronous, so the caller blocks until the UI thread has run the
                    // handlers. The call re-enters this method on the dispatcher thread, where
                    // CheckAccess is then true.
                    dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e)));
                    return;
                }

                // Each handler is called in turn. An exception from one stops the handlers after
                // it and propagates to whoever changed the collection.
                foreach (System.Collections.Specialized.NotifyCollectionChangedEventHandler nh in collectionChanged.GetInvocationList())
                {
                    nh.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="list"></param>
        public void AddRange(IEnumerable<T> list)
        {
            // Count enumerates the sequence once and the loop below enumerates it again. A lazily
            // built sequence is therefore evaluated twice; the loop walks a copy, so a query over
            // this collection is not changed under it. A null or empty input returns without
            // raising any event.
            if (list == null || System.Linq.Enumerable.Count(list)<=0)
            {
                return;
            }
            _suppressNotification = true;

            foreach (T item in list.ToList())
            {
                Add(item);
            }
            _suppressNotification = false;

            // A single Reset is raised instead of an Add carrying many items, because WPF
            // collection views reject change events that cover more than one item. Bound views
            // reload the whole list.
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="list"></param>
        public void AddRange(List<T> list)
        {
            if (list == null || list.Count() <= 0)
            {
                return;
            }
            _suppressNotification = true;

            foreach (T item in list)
            {
                Add(item);
            }
            _suppressNotification = false;

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// 批量移除
        /// </summary>
        /// <param name="list"></param>
        public void RemoveRange(IEnumerable<T> list)
        {
            if (list == null || System.Linq.Enumerable.Count(list) <= 0)
            {
                return;
            }

            _suppressNotification = true;

            // The loop walks a copy, so a query over this collection is not changed under it.
            foreach (T item in list.ToList())
            {
                // Remove drops only the first equal item. Items that are not present are skipped
                // silently, yet the Reset below is still raised.
                Remove(item);
            }
            _suppressNotification = false;

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// 批量移除
        /// </summary>
        /// <param name="list"></param>
        public void RemoveRange(List<T> list)
        {
            if (list == null || list.Count() <= 0)
            {
                return;
            }

            _suppressNotification = true;

            foreach (T item in list)
            {
                Remove(item);
            }
            _suppressNotification = false;

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }
}
