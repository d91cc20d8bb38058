/*
 * Converts between DateTime values and Unix timestamps in seconds or milliseconds, and turns a
 * timestamp into a local yyyyMMdd number.
 */
using System;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 时间戳转换（自 1970-01-01 UTC 起）
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// 时间转毫秒时间戳；未指定时区的时间按本地时间处理
        /// </summary>
        public static long ConvertDateTimeToLong(this DateTime time)
        {
            // DateTimeOffset uses offset 0 for a Utc time and the machine's local offset for Local
            // or Unspecified times, so the result differs by that offset.
            return new DateTimeOffset(time).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// 时间转秒时间戳
        /// </summary>
        public static int ConvertDateTimeToInt(DateTime time)
        {
            // The long from ToUnixTimeSeconds is cast unchecked, so values above 2147483647 keep
            // only their low 32 bits.
            return (int)new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        /// <summary>
        /// 毫秒时间戳，用于接口请求头和本地版本记录
        /// </summary>
        public static long GetTimeStamp(DateTime time)
        {
            // Same result as ConvertDateTimeToLong.
            return ConvertDateTimeToLong(time);
        }

        /// <summary>
        /// 毫秒时间戳文本转本地时间，如 "0" 得 1970-01-01 00:00 UTC 对应的本地时间
        /// </summary>
        public static DateTime ConvertStringToDateTime(string timeStamp)
        {
            // long.Parse throws on null, non-numeric or out-of-range text, and nothing here
            // catches it.
            return DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(timeStamp)).LocalDateTime;
        }

        /// <summary>
        /// 毫秒时间戳转本地日期数字 yyyyMMdd，如 20240131
        /// </summary>
        public static int GetDateText(long timeStamp)
        {
            DateTime date = DateTimeOffset.FromUnixTimeMilliseconds(timeStamp).LocalDateTime;
            // For the 31st day of month 1 of year 2024 this gives 2024*10000 + 1*100 + 31 =
            // 20240131.
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }
    }
}
