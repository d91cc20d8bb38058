using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    /// <summary>
    /// A result of -1 means no matching record, which is not an error. Only values other than -1
    /// and 1 call for a retry.
    /// </summary>
    public class QueryBackUpSmsAndCallLogResponse
    {
        /// <summary>
        /// 响应结果码；-1，不存在符合记录；1：存在符合记录；其他：异常错误,需要重新请求
        /// </summary>
        public int result { get; set; }

        /// <summary>
        /// 无备份设备记录时该值为空
        /// </summary>
        public string info { get; set; }

        /// <summary>
        /// 备份记录数量
        /// 条件：每条备份中到短信或者通话的记录
        /// </summary>
        public List<BackUpSmsAndCallLogRecord> countRet { get; set; }

        /// <summary>
        /// 包含备份信息的设备列表
        /// </summary>
        public List<BackUpDevice> deviceList { get; set; }
    }

}
