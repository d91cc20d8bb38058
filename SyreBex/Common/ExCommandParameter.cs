using System;

namespace SyreBex.Common
{
    /// <summary>
    /// Command传值时使用的事件参数类
    /// </summary>
    [Serializable]
    public class ExCommandParameter
    {
        /// <summary>
        /// 事件参数
        /// </summary>
        public EventArgs EventArgs { get; set; }

        /// <summary>
        /// 其他参数
        /// </summary>
        public Object Parameter { get; set; }
    }
}
