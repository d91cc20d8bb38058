/*
 * Claims an event value once per process, however many code paths reach it, using a static set
 * guarded by a lock.
 */
using System;
using System.Collections.Generic;
using SyreBex.Common.Enum;

namespace SyreBex.Service.OperationLog
{
    /// <summary>
    /// 只记一次的操作事件（如从几条路径都会走到的注销时删除缓存）：第一次取到该事件的锁时返回 true，之后返回 false
    /// </summary>
    public class OperationLogActionWithLock<T> where T : struct
    {
        /// <summary>
        /// There is one set per closed type T and entries are never removed, so later claims of the
        /// same value keep returning false.
        /// </summary>
        private static readonly HashSet<T> lockedEvents = new HashSet<T>();

        /// <summary>
        /// 取事件的锁；record 为 true 时取到锁即记录该事件的操作日志
        /// </summary>
        public static bool GetLocker(T eventType, bool record)
        {
            lock (lockedEvents)
            {
                if (!lockedEvents.Add(eventType))
                {
                    return false;
                }
            }
            if (record)
            {
                OperationLogManger.Instance.OperateLog((Enum)(object)eventType, OperateType.SpecialEvent, 1, null);
            }
            return true;
        }
    }
}
