/*
 * Parses JSON replies from the config and upgrade services into typed objects without throwing.
 */
using System;
using Newtonsoft.Json;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 配置/升级服务应答的解析
    /// </summary>
    public class UpdateHelper
    {
        /// <summary>
        /// 空应答或无法解析的应答返回 default(T)，解析错误记入日志
        /// </summary>
        public static T JsonToObject<T>(string json)
        {
            // Null or empty text skips the parser, and callers get default(T): null for classes,
            // zero values for structs.
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                // The JSON literal null also yields default(T).
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                // Malformed text or text of the wrong shape lands here and is treated like an
                // empty reply.
                LogHelper.WriteErrorLog("[UpdateHelper.JsonToObject]" + ex.Message);
                return default(T);
            }
        }
    }
}
