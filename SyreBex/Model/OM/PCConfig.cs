using System.Collections.Generic;

namespace SyreBex.Model.OM
{
    /// <summary>
    /// PC 客户端的通知策略
    /// </summary>
    public class PCConfig
    {
        /// <summary>
        /// 通知策略列表
        /// </summary>
        public List<Policies> policies { get; set; }
    }
}
