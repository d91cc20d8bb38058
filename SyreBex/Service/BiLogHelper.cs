/*
 * Uploads locally stored maintenance log rows on a timer and deletes them once the upload
 * succeeds. Start arms a timer. Each tick stops it, runs CheckBiLogs, then restarts it, so no new
 * tick is scheduled while a run is in progress. GetLogs reads the rows, OperateLogs adds device
 * brand data and splits them into batches of 100, and UpBiLogs posts each batch. Only a successful
 * post deletes the batch's Id range and records the push time. Rows from a failed batch stay in
 * the table and are read again on a later tick.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Globalization;

namespace SyreBex.Service
{
    public class BiLogHelper
    {
        /// <summary>
        /// Stays null until Start succeeds, which is why Close checks it before stopping.
        /// </summary>
        System.Timers.Timer LogTimer;

        /// <summary>
        /// Only its type name is used, as the table name in DelLogs.
        /// </summary>
        UserLog userLogs = new UserLog();
        /// <summary>
        /// PushLogWaitTime is multiplied by 1000 to give the timer period in milliseconds, and it
        /// is read once, when the instance is created: a value of 60 gives 60000.
        /// </summary>
        int period = 1000 * ShareData.PcclientProperties.PushLogWaitTime;
        private static BiLogHelper _biloghelper;

        public BiLogHelper()
        {

        }

        public static BiLogHelper Instance
        {
            get
            {
                if (_biloghelper == null)
                {
                    // Creating the instance evaluates the field initializers above, including
                    // period from ShareData.PcclientProperties.
                    _biloghelper = new BiLogHelper();
                }
                return _biloghelper;
            }
        }

        /// <summary>
        /// 启动定时器，用于检查日志
        /// </summary>
        public void Start()
        {
            try
            {
                // If the configuration is missing or the wait time is not positive, the throw
                // below is caught and logged, and no timer is started.
                if (ShareData.PcclientProperties != null && ShareData.PcclientProperties.PushLogWaitTime > 0)
                {
                    LogTimer = new System.Timers.Timer(1000);
                    LogTimer.Elapsed += LogTimer_Elapsed;
                    LogTimer.Start();
                }
                else
                {
                    throw new Exception("pushlogwaittime error");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The first tick comes one second after Start. The Interval check then switches to the
        /// configured period, and every later tick keeps that period.
        /// </summary>
        private void LogTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            LogTimer.Stop();

            CheckBiLogs();
            if (LogTimer.Interval == 1000)
            {
                LogTimer.Interval = period;
            }
            LogTimer.Start();
        }

        public void Close()
        {
            if (LogTimer != null)
            {
                LogTimer.Stop();
                LogTimer.Dispose();
            }

        }
        /// <summary>
        /// 检查并上报日志
        /// </summary>
        public void CheckBiLogs()
        {
            if (ShareData.PcclientProperties == null)
            {
                // With no properties there is nothing to take limits from, so the timer is shut
                // down.
                Close();
                return;
            }
            GetLogs();

        }

        private int i = 0;
        /// <summary>
        /// 读取待上报的日志
        /// </summary>
        private void GetLogs()
        {
            try
            {
                // Reads the oldest maintenance rows first, at most PushLogSize of them, passing
                // SaveManager's UserLogTrans along with the query.
                var list = SQLiteDBHelper.Instance.ExecuteReaderList<UserLog>(string.Format(@"SELECT Time,
                                           [Action],
                                           UserId,
                                           DevId,
                                           Code,
                                           Info,
                                           Extend,
                                           TraceId,
                                           UseTime,
                                           StartTime,
                                           Model,
                                           Romversion,
                                           Appversion,
                                           Reqsize,
                                           Rspsize,
                                           Logversion,
                                           TraceEndFlag,
                                           Id
                                      FROM UserLog where IsMaintenanceLog = 1 order by Id Asc limit {0};", ShareData.PcclientProperties.PushLogSize), SaveManager.Instance.UserLogTrans);
                if (list != null && list.Count > 0)
                {
                    LogHelper.WriteTraceLog("GetBiLogs Count:" + list.Count);
                    OperateLogs(list);
                }
            }
            catch (Exception ex)
            {
                // An exception from any batch ends this tick. Batches already uploaded were
                // deleted; the rest wait for the next tick.
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 指定开始id和结束id删除日志
        /// </summary>
        /// <param name="startid"></param>
        /// <param name="endid"></param>
        private void DelLogs(int startid, int endid)
        {
            string tablename = userLogs.GetType().Name;
            // The range is inclusive. Rows are read in ascending Id order, so a batch's minimum
            // and maximum Id bound that batch.
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("delete from {0} where IsMaintenanceLog = 1 And id between {1} and {2};", tablename, startid, endid));
            LogHelper.WriteTraceLog(string.Format("DelLogs StartId:{0} EndId:{1}", startid, endid));
        }
            /// <summary>
            /// 处理日志并分批上报
            /// </summary>
            /// <param name="userLogs"></param>
        private void OperateLogs(List<UserLog> userLogs)
        {
            if (userLogs == null)
            {
                return;
            }
            List<UserLog> logs = new List<UserLog>();
            int minid = 0;
            int maxid = 0;
            var UserLogProperties = typeof(UserLog).GetProperties();
            foreach (UserLog usertemplog in userLogs)
            {
                var tempdic = new Dictionary<string, object>();
                // The BIOS vendor and manufacturer are queried again for every log in the list.
                string brand = OSHelper.GetBiosVendor();
                string manufacturer = OSHelper.GetBiosManufacturer();

                tempdic.Add("DEVICE_BRAND", brand);
                tempdic.Add("DEVICE_MANUFACTURER", manufacturer);
                tempdic.Add("ACCOUNT_BRAND_ID", ShareData.UserInfo.Account_brand_id);
                tempdic.Add("APP_BRAND_ID", 1);
                // Three specific vendor and manufacturer pairs map to brand ids 1, 2 and 3. Any
                // other pair, including empty values, gets 99.
                if (brand == "GALVORIO" && manufacturer == "GALVORIO")
                {
                    tempdic.Add("DEVICE_BRAND_ID", 1);
                }
                else if (brand == "HONOR" && manufacturer == "HONOR")
                {
                    tempdic.Add("DEVICE_BRAND_ID", 2);
                }
                else if (brand == "HONOR" && manufacturer == "GALVORIO")
                {
                    tempdic.Add("DEVICE_BRAND_ID", 3);
                }
                else
                {
                    tempdic.Add("DEVICE_BRAND_ID", 99);
                }
                // The JSON object is appended to whatever Extend already holds. The change exists
                // only in memory, so a failed batch is re-read with its stored Extend, and the
                // data is appended afresh.
                usertemplog.Extend += JsonConvert.SerializeObject(tempdic);
                logs.Add(usertemplog);
                // Full batches go out as soon as they fill. For example, 250 rows upload as 100
                // and 100 here, then 50 in the tail block below.
                if (logs.Count == 100)
                {
                    minid = logs.Min(u => u.Id);
                    maxid = logs.Max(u => u.Id);

                    List<Dictionary<string, object>> listlog = new List<Dictionary<string, object>>();
                    logs.ForEach(u =>
                    {
                        // A JSON round trip turns the log into a key/value map, so fields left out
                        // of the upload can be removed by name.
                        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(u));
                        dic.Remove("Id");
                        dic.Remove("IsMaintenanceLog");
                        dic.Remove("OprType");
                        dic.Remove("ResidenceTime");
                        dic.Remove("NextModule");
                        dic.Remove("Actiontype");
                        dic.Remove("CurModule");
                        listlog.Add(dic);
                    });
                    UpBiLogs(listlog, minid, maxid);
                    logs.Clear();
                }
            }
            // Uploads the remainder that did not fill a batch of 100.
            if (logs.Count > 0)
            {
                minid = logs.Min(u => u.Id);
                maxid = logs.Max(u => u.Id);

                List<Dictionary<string, object>> listlog = new List<Dictionary<string, object>>();
                logs.ForEach(u =>
                {
                    var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(u));
                    dic.Remove("Id");
                    dic.Remove("IsMaintenanceLog");
                    dic.Remove("OprType");
                    dic.Remove("ResidenceTime");
                    dic.Remove("NextModule");
                    dic.Remove("Actiontype");
                    dic.Remove("CurModule");
                    listlog.Add(dic);
                });
                UpBiLogs(listlog, minid, maxid);
                logs.Clear();
            }
        }

        /// <summary>
        /// 上传埋点日志
        /// </summary>
        /// <param name="listlog"></param>
        private void UpBiLogs(List<Dictionary<string, object>> listlog, int startid, int endid)
        {
            string authStr;
            // GetPostData produces both the body and the auth string that GetResponse sends with
            // it.
            byte[] requestbody = PushLogRequest.GetPostData(listlog, "hmshimaintqrt", out authStr);
            bool ret = PushLogRequest.GetResponse(requestbody, "/common/hmshimaintqrt", authStr);
            if (ret)
            {
                // Rows are deleted only when GetResponse returns true. Otherwise they stay for a
                // later retry.
                DelLogs(startid, endid);
                ShareData.OtherUserProperties.PushTime = DateTime.Now;
                // PushTime is stored in the invariant format yyyy/MM/dd HH:mm:ss, under the key
                // named after the PushTime property, so the stored text does not depend on the
                // current culture.
                SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.OtherUserProperties.PushTime.ToString(@"yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), PropertyHelper.GetPropertyName<OtherUserProperties>(p => p.PushTime)));
                LogHelper.WriteTraceLog(string.Format("UpBiLogs Update  PushTime:{0} ", ShareData.OtherUserProperties.PushTime));
            }
            listlog.Clear();
        }
    }
}
