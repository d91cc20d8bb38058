using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    /// <summary>
    /// Result 0 means success and -1 means failure. ForcedUpdate is a string, not a bool.
    /// </summary>
    public class SysInitResponse
    {
        /// <summary>
        /// 0:成功 -1：失败
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// 用户状态
        /// </summary>
        public  string UserStatus { get; set; }

        /// <summary>
        /// 前端参数
        /// </summary>
        public   Dictionary<string, string> Params { get; set; }

        /// <summary>
        /// 版本是否强更
        /// </summary>
        public string ForcedUpdate { get; set; }

        /// <summary>
        /// 开关默认值
        /// </summary>
        public Dictionary<string, string> Toggle_Default { get; set; }

        /// <summary>
        /// 请求返回信息
        /// </summary>
        public string Info { get; set; }
    }
}
