/*
 * Sends operation-log rows from the UserLog table to the server in batches. A timer started by
 * Start calls Upload periodically, and OperationLogManger also calls it directly for urgent
 * events; uploadLock makes these runs take turns. Each pass sends the first batch in Id order and
 * deletes that Id range only after the send succeeds. StopOperateLogUpload sets a flag that blocks
 * new timers and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Timers;
using SyreBex.Global;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.OperationLog
{
    /// <summary>
    /// 操作日志上报：每 PushLogWaitTime 秒（或有需立即上报的事件时）把 UserLog 表中的操作日志按 Id 顺序、
    /// 每批最多 PushLogSize 条经 PushLogRequest 上报到 hmshioperqrt，上报成功的一批从表中删除
    /// </summary>
    public class OperationLogService
    {
        private const string SelectSQL = @"SELECT Id, Time, [Action], OprType, Code, Info, Extend, CurModule, NextModule, ResidenceTime,
                                                  Actiontype, UseTime, UserId, DevId, Model, Romversion, Appversion, Logversion
                                             FROM UserLog WHERE IsMaintenanceLog = 0 ORDER BY Id ASC;";
        /// <summary>
        /// The inclusive Id range together with the IsMaintenanceLog filter removes the batch just
        /// sent and leaves maintenance-log rows alone.
        /// </summary>
        private const string DeleteSQL = "DELETE FROM UserLog WHERE IsMaintenanceLog = 0 AND Id BETWEEN @StartId AND @EndId;";

        private static readonly OperationLogService instance = new OperationLogService();
        private readonly object uploadLock = new object();
        private readonly object timerLock = new object();
        private Timer timer;
        private bool stopped;

        public static OperationLogService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 启动定时上报（已启动或已停止时不做什么）
        /// </summary>
        public void Start()
        {
            lock (timerLock)
            {
                if (timer != null || stopped)
                {
                    return;
                }
                // PushLogWaitTime is in seconds with a minimum of 1; for example, 30 gives a 30000
                // ms interval, and the timer repeats until it is stopped.
                timer = new Timer(1000.0 * Math.Max(1, ShareData.PcclientProperties.PushLogWaitTime));
                // Elapsed fires on a thread-pool thread, so a slow upload can overlap the next
                // tick; uploadLock makes the later call wait.
                timer.Elapsed += (sender, e) => Upload();
                timer.Start();
            }
        }

        /// <summary>
        /// 停止上报（退出时），之后不再上报
        /// </summary>
        public void StopOperateLogUpload()
        {
            lock (timerLock)
            {
                stopped = true;
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// 上报表中的操作日志，直到表空或一批上报失败（失败的留待下次）
        /// </summary>
        public void Upload()
        {
            lock (uploadLock)
            {
                try
                {
                    // stopped is checked before each batch, so stopping during an upload ends the
                    // loop after the current batch.
                    while (!stopped)
                    {
                        DataTable table = SQLiteDBHelper.Instance.ExecuteDataTable(SelectSQL);
                        if (table == null || table.Rows.Count == 0)
                        {
                            return;
                        }
                        // Example: with PushLogSize 100 and 250 rows, the passes send 100, 100 and
                        // 50 rows, and then the empty table ends the loop; a size of 0 or less
                        // still sends one row.
                        List<DataRow> rows = table.Rows.Cast<DataRow>().Take(Math.Max(1, ShareData.PcclientProperties.PushLogSize)).ToList();
                        // Each row becomes a map of column names without Id, with DBNull turned
                        // into null.
                        List<Dictionary<string, object>> events = rows.Select(row => table.Columns.Cast<DataColumn>()
                            .Where(column => column.ColumnName != "Id")
                            .ToDictionary(column => column.ColumnName, column => row[column] is DBNull ? null : row[column])).ToList();

                        string requestId;
                        byte[] data = PushLogRequest.GetPostData(events, PushLogRequest.SERVICEID_OPERQRT, out requestId);
                        if (!PushLogRequest.GetResponse(data, InterfaceDescription.hmshioperqrt, requestId))
                        {
                            // A failed send deletes nothing, so the same rows are tried again on
                            // the next call.
                            return;
                        }
                        int deleted = SQLiteDBHelper.Instance.ExecuteNonQueryAsync(DeleteSQL, new[]
                        {
                            new SQLiteParameter("@StartId", Convert.ToInt64(rows.First()["Id"])),
                            new SQLiteParameter("@EndId", Convert.ToInt64(rows.Last()["Id"]))
                        }).Result;
                        // If nothing was deleted, the next pass would select and send the same
                        // rows again, so the loop stops.
                        if (deleted <= 0)
                        {
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[OperationLogService.Upload]" + ex.Message);
                }
            }
        }
    }
}
