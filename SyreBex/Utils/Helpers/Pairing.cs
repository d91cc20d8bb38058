/*
 * Builds name-value pairs for log entries.
 */
using System.Collections.Generic;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 日志中的一个“名称-值”项
    /// </summary>
    public static class Pairing
    {
        public static KeyValuePair<string, object> PairedWith(string key, object value)
        {
            // Both parts are stored as given, with no check for a null or duplicate key.
            return new KeyValuePair<string, object>(key, value);
        }
    }
}
