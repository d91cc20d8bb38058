/*
 * Records BI events as rows in the local user log table and starts the timed uploader once. Every
 * OperateLog overload funnels into the four-argument version, which builds a UserLog from shared
 * session data, queues an asynchronous insert and then calls StartUpload. Failures inside that
 * method are written to the error log and do not reach the caller. CloseBiTask stops the uploader,
 * but the started flag stays set, so later logs do not start it again.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 打点(BI)日志：写入 UserLog 表（IsMaintenanceLog = 1），由 BiLogHelper 定时分批上报。
    /// 第一次记录时启动 BiLogHelper 的定时上报
    /// </summary>
    public class BiLogManager
    {
        /// <summary>
        /// Eagerly created singleton, so every caller shares the same started flag and lock.
        /// </summary>
        private static readonly BiLogManager instance = new BiLogManager();
        private readonly object startLock = new object();
        private bool started;

        public static BiLogManager Instance
        {
            get { return instance; }
        }

        public void OperateLog(UpLogType operateType, Dictionary<string, object> extendParameters = null)
        {
            // The convenience overloads pass result code "0"; this one also passes no info text.
            OperateLog(operateType, "0", null, extendParameters);
        }

        public void OperateLog(UpLogType operateType, string info, Dictionary<string, object> extendParameters = null)
        {
            OperateLog(operateType, "0", info, extendParameters);
        }

        /// <summary>
        /// 记录一条打点日志：类别、结果码、说明与扩展参数（存为 JSON）
        /// </summary>
        public void OperateLog(UpLogType operateType, string code, string info, Dictionary<string, object> extendParameters)
        {
            try
            {
                // One timestamp with milliseconds fills both Time and StartTime, so the two fields
                // are always equal for these rows.
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                UserLog log = new UserLog
                {
                    Time = time,
                    Action = operateType.ToString(),
                    UserId = ShareData.UserInfo == null ? string.Empty : ShareData.UserInfo.UserId,
                    DevId = ShareData.MacAddressEncrypt,
                    Code = code,
                    Info = info,
                    Extend = extendParameters == null ? string.Empty : JsonConvert.SerializeObject(extendParameters),
                    TraceId = TraceIdHelper.GetTraceId(operateType),
                    StartTime = time,
                    Model = ShareData.PCModel,
                    Romversion = OSHelper.GetOSVersion(),
                    Appversion = ShareData.UserPropertiesShow.Version,
                    Logversion = "1",
                    TraceEndFlag = 1,
                    IsMaintenanceLog = 1
                };
                SQLiteDBHelper.Instance.FastExecuteItemAsync(UserLogTrans.InsertSQL, log, SaveManager.Instance.UserLogTrans);
                StartUpload();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[BiLogManager.OperateLog]" + ex.Message);
            }
        }

        /// <summary>
        /// 停止定时上报（退出时）
        /// </summary>
        public void CloseBiTask()
        {
            BiLogHelper.Instance.Close();
        }

        private void StartUpload()
        {
            lock (startLock)
            {
                // started is checked and set under the lock, so concurrent first calls start the
                // uploader only once; it is set before Start runs, so a Start that throws is not
                // retried.
                if (!started)
                {
                    started = true;
                    BiLogHelper.Instance.Start();
                }
            }
        }
    }
}
