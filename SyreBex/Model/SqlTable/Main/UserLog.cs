namespace SyreBex.Model.SqlTable.Main
{
    /// <summary>
    /// UserLog 表的一行：待上报的日志。IsMaintenanceLog = 1 为打点(BI)日志，由 BiLogHelper 上报；
    /// 0 为操作日志，由 OperationLogService 上报。上报成功后删除
    /// </summary>
    public class UserLog
    {
        public int Id { get; set; }

        /// <summary>
        /// 记录时间 yyyy-MM-dd HH:mm:ss.fff
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// 打点类别(UpLogType)或操作事件的名称
        /// </summary>
        public string Action { get; set; }

        public string UserId { get; set; }

        public string DevId { get; set; }

        /// <summary>
        /// 结果码
        /// </summary>
        public string Code { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// 扩展信息(JSON)
        /// </summary>
        public string Extend { get; set; }

        public string TraceId { get; set; }

        /// <summary>
        /// 耗时(毫秒)；操作日志中为 stacks
        /// </summary>
        public long UseTime { get; set; }

        public string StartTime { get; set; }

        public string Model { get; set; }

        public string Romversion { get; set; }

        public string Appversion { get; set; }

        public long Reqsize { get; set; }

        public long Rspsize { get; set; }

        public string Logversion { get; set; }

        public int TraceEndFlag { get; set; }

        public int IsMaintenanceLog { get; set; }

        /// <summary>
        /// 操作类型(OperateType)
        /// </summary>
        public string OprType { get; set; }

        /// <summary>
        /// 距起始事件的停留时间(毫秒)
        /// </summary>
        public long ResidenceTime { get; set; }

        public string NextModule { get; set; }

        /// <summary>
        /// 操作事件所属的大类(BaseCmd)
        /// </summary>
        public int Actiontype { get; set; }

        public string CurModule { get; set; }
    }
}
