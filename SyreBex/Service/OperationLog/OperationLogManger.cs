/*
 * Turns enum-typed user events into UserLog rows and hands them to OperationLogService. Every
 * public logging method funnels into Write. Write skips negative event values and reads the
 * event's OperateEvent attribute for the name, modules and category. It also computes a residence
 * time from the last recorded time of the attribute's ResidenceBegin event. The row is inserted
 * asynchronously, and the delay flag decides whether the service uploads right after the insert or
 * only makes sure its timer runs. eventTimes is shared by all callers of the singleton and is read
 * and written only under its own lock.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SyreBex.Common.CustomCmd;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.OperationLog
{
    /// <summary>
    /// 操作日志：把用户操作事件写入 UserLog 表（IsMaintenanceLog = 0），由 OperationLogService 上报。
    /// 事件上的 OperateEvent 特性给出事件名称、模块和大类；有 ResidenceBegin 的事件记录距起点事件的停留时间
    /// </summary>
    public class OperationLogManger
    {
        /// <summary>
        /// A single instance for the process, holding the eventTimes state that residence times
        /// depend on.
        /// </summary>
        private static readonly OperationLogManger instance = new OperationLogManger();

        /// <summary>
        /// 每个事件最近一次发生的时间，用于计算停留时间
        /// </summary>
        private readonly Dictionary<Enum, DateTime> eventTimes = new Dictionary<Enum, DateTime>();

        public static OperationLogManger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 扩展信息：键值对组成的 JSON 对象
        /// </summary>
        public static string GetExtend(params KeyValuePair<string, object>[] pairs)
        {
            // A later pair with a repeated key overwrites an earlier one, and passing no pairs
            // gives "{}".
            Dictionary<string, object> extend = new Dictionary<string, object>();
            foreach (var pair in pairs)
            {
                extend[pair.Key] = pair.Value;
            }
            return JsonConvert.SerializeObject(extend);
        }

        /// <summary>
        /// 页面对应的事件：进入页面为 {页面}_Enter，离开页面（isLeave）为 {页面}_Leave；没有对应事件时为 -1（不记录）
        /// </summary>
        public static T GetOprLogTypeByPageType<T>(PageType pageType, bool isLeave) where T : struct
        {
            T eventType;
            // Example: a page type named Home with isLeave false looks up the name Home_Enter in
            // T.
            if (Enum.TryParse(pageType + (isLeave ? "_Leave" : "_Enter"), out eventType))
            {
                return eventType;
            }
            // Write returns early for negative values, so nothing is recorded for this result.
            return (T)Enum.ToObject(typeof(T), -1);
        }

        public void OperateBisicLog(OperateBisicEventType eventType, OperateType type, int result = 1, string extend = null, long stacks = 0, OprTypeDelayedFlag delay = OprTypeDelayedFlag.Delayed)
        {
            Write(eventType, type, result, extend, null, null, stacks, delay);
        }

        public void OperateBisicLog(OperateBisicEventType eventType, OperateType type, Dictionary<string, object> extend)
        {
            // The dictionary is serialized to JSON as the Extend text; the result is fixed at 1
            // and the delay at Delayed.
            Write(eventType, type, 1, JsonConvert.SerializeObject(extend), null, null, 0, OprTypeDelayedFlag.Delayed);
        }

        public void OperateSpecialEventLog(OperateSpecialEventType eventType, OperateType type, int result = 1, string extend = null, long stacks = 0, OprTypeDelayedFlag delay = OprTypeDelayedFlag.Delayed)
        {
            Write(eventType, type, result, extend, null, null, stacks, delay);
        }

        /// <summary>
        /// 切换模块：nextModule 为进入的模块
        /// </summary>
        public void OperateSwitchModuleLog(OperateSwitchModuleEventType eventType, OperateType type, string nextModule = null, int result = 1, string extend = null, long stacks = 0, OprTypeDelayedFlag delay = OprTypeDelayedFlag.Delayed)
        {
            Write(eventType, type, result, extend, null, nextModule, stacks, delay);
        }

        /// <summary>
        /// 打开页面：openPage 为打开的页面或地址
        /// </summary>
        public void OperateSwitchPageLog(OperateSwitchPageEventType eventType, OperateType type, string openPage = null, int result = 1, string extend = null, long stacks = 0, OprTypeDelayedFlag delay = OprTypeDelayedFlag.Delayed)
        {
            Write(eventType, type, result, extend, null, openPage, stacks, delay);
        }

        /// <summary>
        /// 指明所在模块与进入模块的事件（如登录窗口上的操作）
        /// </summary>
        public void OperateLog(Enum eventType, OperateType type, int result, string extend, string curModule = null, string nextModule = null)
        {
            Write(eventType, type, result, extend, curModule, nextModule, 0, OprTypeDelayedFlag.Delayed);
        }

        private void Write(Enum eventType, OperateType type, int result, string extend, string curModule, string nextModule, long stacks, OprTypeDelayedFlag delay)
        {
            try
            {
                // Negative values, such as the -1 from GetOprLogTypeByPageType, are dropped before
                // any state changes.
                if (Convert.ToInt32(eventType) < 0)
                {
                    return;
                }
                // A missing attribute is allowed. The row then has no Info, no default modules, no
                // residence time and an Actiontype of 0.
                OperateEventAttribute attribute = AttributesHelper<OperateEventAttribute>.GetCommonType(eventType);
                DateTime now = DateTime.Now;
                long residenceTime = 0;
                lock (eventTimes)
                {
                    DateTime begin;
                    // Example: if the begin event was last logged at 10:00:00.000 and this one at
                    // 10:00:02.500, ResidenceTime is 2500; if the begin event never happened, it
                    // stays 0.
                    if (attribute != null && eventTimes.TryGetValue(attribute.ResidenceBegin, out begin))
                    {
                        residenceTime = (long)(now - begin).TotalMilliseconds;
                    }
                    // Recording this event after the lookup lets it serve as the begin point for
                    // later events, and a repeat overwrites the earlier time.
                    eventTimes[eventType] = now;
                }
                // Time is local time with milliseconds. Explicit curModule and nextModule
                // arguments take precedence over the attribute's modules.
                UserLog log = new UserLog
                {
                    Time = now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    Action = eventType.ToString(),
                    OprType = type.ToString(),
                    Code = result.ToString(),
                    Info = attribute == null ? null : attribute.EventName,
                    Extend = extend ?? string.Empty,
                    CurModule = curModule ?? (attribute == null ? null : attribute.currentModule),
                    NextModule = nextModule ?? (attribute == null ? null : attribute.PushModule),
                    ResidenceTime = residenceTime,
                    Actiontype = attribute == null ? 0 : (int)attribute.BaseType,
                    UseTime = stacks,
                    UserId = ShareData.UserInfo == null ? string.Empty : ShareData.UserInfo.UserId,
                    DevId = ShareData.MacAddressEncrypt,
                    Model = ShareData.PCModel,
                    Romversion = OSHelper.GetOSVersion(),
                    Appversion = ShareData.UserPropertiesShow.Version,
                    Logversion = "1",
                    IsMaintenanceLog = 0
                };
                // The insert is not awaited, so Write returns before the row is stored.
                var saved = SQLiteDBHelper.Instance.FastExecuteItemAsync(UserLogTrans.InsertSQL, log, SaveManager.Instance.UserLogTrans);
                // 立即上报的事件在写入后马上上报，其余等 OperationLogService 的定时上报
                if (delay == OprTypeDelayedFlag.Immediate || delay == OprTypeDelayedFlag.OprImmediately || delay == OprTypeDelayedFlag.NoDelayed || delay == OprTypeDelayedFlag.ClientRelatedStopOrLogout)
                {
                    // ContinueWith runs once the insert finishes, whether it succeeded or failed,
                    // so the upload sees the new row whenever it was stored.
                    saved.ContinueWith(t => OperationLogService.Instance.Upload());
                }
                else
                {
                    // Start creates the timer only once and does nothing after
                    // StopOperateLogUpload, so calling it on every write costs only a lock.
                    OperationLogService.Instance.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure inside Write, including a throwing attribute lookup or insert call,
                // is logged with the event name and not rethrown.
                LogHelper.WriteErrorLog("[OperationLogManger]" + eventType + ":" + ex.Message);
            }
        }
    }
}
