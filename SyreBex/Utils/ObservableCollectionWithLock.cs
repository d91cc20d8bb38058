/*
 * Wraps ObservableCollection so that every change and every snapshot copy happens inside one
 * shared lock. The protected change hooks all take LockObject, and enumeration through the
 * interfaces copies the items under that lock, so readers walk a private list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreBex.Utils
{
    /// <summary>
    /// 可在多个线程上读写的 ObservableCollection：增删改在 LockObject 锁内进行，枚举（含 LINQ 查询）
    /// 取锁内的快照，枚举时另一线程的修改不会使其出错。界面绑定时用 LockObject 开启集合同步
    /// </summary>
    public class ObservableCollectionWithLock<T> : ObservableCollection<T>, IEnumerable<T>
    {
        /// <summary>
        /// The one lock used by every change hook and by Snapshot. Code outside the class can lock
        /// on it too.
        /// </summary>
        public object LockObject { get; } = new object();

        /// <summary>
        /// Re-implemented so that calls through IEnumerable&lt;T&gt;, as LINQ makes, get the
        /// snapshot. A foreach on a variable of this class type binds to the inherited public
        /// GetEnumerator instead.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        /// <summary>
        /// 查找与删除在同一次锁内，查到的位置不会被其它线程改动
        /// </summary>
        public new bool Remove(T item)
        {
            lock (LockObject)
            {
                // base.Remove calls RemoveItem, which takes the same lock again, and Monitor
                // allows that re-entry on one thread.
                return base.Remove(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            lock (LockObject)
            {
                // CollectionChanged is raised inside base.InsertItem, so handlers run while this
                // thread holds the lock.
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (LockObject)
            {
                base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, T item)
        {
            lock (LockObject)
            {
                base.SetItem(index, item);
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (LockObject)
            {
                base.MoveItem(oldIndex, newIndex);
            }
        }

        protected override void ClearItems()
        {
            lock (LockObject)
            {
                base.ClearItems();
            }
        }

        private List<T> Snapshot()
        {
            lock (LockObject)
            {
                // A new list made under the lock, so changes made later are not seen by an
                // enumeration already under way.
                return new List<T>(Items);
            }
        }
    }
}
