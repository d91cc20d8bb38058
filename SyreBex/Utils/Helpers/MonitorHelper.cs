using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SyreBex.Common;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 同步盘进程监控：定时检查同步盘进程（SyncFile），它意外退出时以同步根目录为参数重新启动。
    /// MonitorReset(true) marks the coming end of the process as intended (exit, logout, the sync
    /// engine stopping itself), so it is not restarted.
    /// </summary>
    public class MonitorHelper
    {
        /// <summary>
        /// Milliseconds between two checks.
        /// </summary>
        private const int CheckInterval = 10000;

        private static readonly MonitorHelper _instance = new MonitorHelper();
        private readonly object locker = new object();
        private Timer timer;
        private string syncRoot;
        private volatile bool isReset;

        private MonitorHelper()
        {
        }

        public static MonitorHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 同步根目录，重新启动同步盘时作为参数
        /// </summary>
        public void SetSyncRoot(string root)
        {
            syncRoot = root;
        }

        /// <summary>
        /// 开始监控（同步盘刚启动时调用）
        /// </summary>
        public void InitTimer()
        {
            lock (locker)
            {
                isReset = false;
                if (timer != null)
                {
                    timer.Dispose();
                }
                timer = new Timer(CheckSyncProcess, null, CheckInterval, CheckInterval);
            }
        }

        /// <summary>
        /// true: the sync process is meant to end now and is not restarted.
        /// </summary>
        public void MonitorReset(bool reset)
        {
            isReset = reset;
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public void StopSyncMonitor()
        {
            lock (locker)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private void CheckSyncProcess(object state)
        {
            try
            {
                if (isReset || Process.GetProcessesByName(GlobalConstDescription.SyncFileProcessName).Length > 0)
                {
                    return;
                }
                string syncPath = string.Format(GlobalConstDescription.SyncFileSyncPathRelease,
                    AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar), GlobalConstDescription.SyncFileProcessName);
                LogHelper.WriteTraceLog("[MonitorHelper] sync process ended, restart " + syncPath);
                Process.Start(syncPath, FileHelper.GetUtf8(syncRoot));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[MonitorHelper.CheckSyncProcess]" + ex.Message);
            }
        }
    }
}
