/*
 * Asks for per-device record counts of one type, and deviceList is left for callers to set.
 */
using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    public class QueryBackUpSmsAndCallLogRequest
    {
        /// <summary>
        /// 命令id
        /// </summary>
        public int cmd;

        /// <summary>
        /// 具体命令值
        /// </summary>
        public string info = "";

        /// <summary>
        /// 类型
        /// </summary>
        public string type = "";

        /// <summary>
        /// 设备查询列表
        /// </summary>
        public List<BackUpDevice> deviceList;

        /// <summary>
        /// Field initializers run first, so cmd 9 and this info replace the declared defaults.
        /// </summary>
        public QueryBackUpSmsAndCallLogRequest(string type)
        {
            this.type = type;
            this.cmd = 9;
            this.info = "CountByDeviceReq";
        }
    }
}
