/*
 * Builds a trace id for a request from the log type, the local time and a random part.
 */
using System;
using SyreBex.Common.Enum;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 生成请求的 trace id：日志类别编号_时间(毫秒)_8位随机数，服务端据此关联一次调用的日志
    /// </summary>
    public class TraceIdHelper
    {
        public static string GetTraceId(UpLogType upLogType)
        {
            // The time uses the local clock with 17 digits down to milliseconds.
            return string.Format("{0}_{1}_{2}", (int)upLogType, DateTime.Now.ToString("yyyyMMddHHmmssfff"), RandomHelper.GetRandom(8));
        }
    }
}
