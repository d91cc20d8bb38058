/*
 * Refreshes the user's space on a schedule. One shared instance owns a System.Threading.Timer
 * that, once started, queries at once and then every 30 seconds, updating space and server figures
 * each time. StartReface and StopReface share one lock, so a timer exists only between them, and
 * IsStopReface reports whether one exists.
 */
using System;
using System.Threading;
using SyreBex.Interface;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 定时刷新云空间: while started (the main window's index page shown and active), queries the
    /// user's space at once and then every RefaceSeconds through UserSpaceManager.
    /// </summary>
    public class RefaceSpace : IQuerySpace
    {
        private const int RefaceSeconds = 30;

        private static readonly RefaceSpace instance = new RefaceSpace();

        private readonly object locker = new object();
        private Timer timer;

        private RefaceSpace()
        {
        }

        public static RefaceSpace Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 刷新已停止（或从未开始）
        /// </summary>
        public bool IsStopReface
        {
            get
            {
                lock (locker)
                {
                    return timer == null;
                }
            }
        }

        /// <summary>
        /// 开始刷新；已在刷新时不变
        /// </summary>
        public void StartReface()
        {
            lock (locker)
            {
                if (timer == null)
                {
                    // The zero due time runs the first query right away on a pool thread.
                    timer = new Timer(Reface, null, TimeSpan.Zero, TimeSpan.FromSeconds(RefaceSeconds));
                }
            }
        }

        /// <summary>
        /// 停止刷新（进行中的一次查询照常结束）
        /// </summary>
        public void StopReface()
        {
            lock (locker)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        private void Reface(object state)
        {
            try
            {
                // QuerySpace blocks until the server answers; a query slower than 30 seconds can
                // overlap the next tick.
                UserSpaceManager.QuerySpace(true);
            }
            catch (Exception ex)
            {
                // An exception escaping a timer callback would end the process, so it is only
                // logged.
                LogHelper.WriteErrorLog(ex);
            }
        }
    }
}
