/*
 * Holds one shared, lock-guarded list of task view models for each pair of type arguments, reached
 * through the static Instance. Every change takes Locker, and enumeration copies the list under
 * that lock. As a result, foreach loops see a snapshot and may add or remove items while they run.
 */
using SyreBex.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 一类任务视图模型的全部缓存（列表视图模型只显示其中的一部分）。枚举的是调用时的快照，
    /// 所以遍历时可以增删；Locker 也用于下载时选择不重名的本地文件名
    /// </summary>
    public class CloudTaskCacheSource<T, V> : IEnumerable<T> where T : CloudTaskViewModel<V> where V : CloudTask
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type, so each &lt;T, V&gt; pair
        /// has its own instance.
        /// </summary>
        private static readonly CloudTaskCacheSource<T, V> instance = new CloudTaskCacheSource<T, V>();

        private readonly List<T> items = new List<T>();

        public static CloudTaskCacheSource<T, V> Instance
        {
            get { return instance; }
        }

        public object Locker { get; } = new object();

        /// <summary>
        /// 获取下载地址时的锁：一次只有一个任务批量获取
        /// </summary>
        public object PathGetLocker { get; } = new object();

        public void Add(T item)
        {
            lock (Locker)
            {
                items.Add(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (Locker)
            {
                items.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (Locker)
            {
                return items.Remove(item);
            }
        }

        public void Clear()
        {
            lock (Locker)
            {
                items.Clear();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (Locker)
            {
                // The copy is made under the lock and enumerated after the lock is released, so
                // changes made later are not seen by that loop.
                return items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
