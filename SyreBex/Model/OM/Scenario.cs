using System.Collections.Generic;

namespace SyreBex.Model.OM
{
    /// <summary>
    /// 通知策略的适用场景
    /// </summary>
    public class Scenario
    {
        /// <summary>
        /// 适用的用户状态，例如 "I"
        /// </summary>
        public List<string> userStatus { get; set; }
    }
}
