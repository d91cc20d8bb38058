using System;
using SyreBex.Common.Enum;

namespace SyreBex.Common.CustomCmd
{
    /// <summary>
    /// 操作事件特性：标在操作事件枚举成员上，给出事件名称、所在模块和事件大类，供操作日志读取
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class OperateEventAttribute : Attribute
    {
        public OperateEventAttribute(string eventName)
        {
            EventName = eventName;
        }

        /// <summary>
        /// 事件名称
        /// </summary>
        public string EventName { get; }

        /// <summary>
        /// 事件所在模块，如 "Home"、"Setting"
        /// </summary>
        public string currentModule { get; set; }

        /// <summary>
        /// 事件大类
        /// </summary>
        public BaseCmd BaseType { get; set; }

        /// <summary>
        /// 驻留时长的起点事件；Null 表示该事件不计驻留时长
        /// </summary>
        public OperateBisicEventType ResidenceBegin { get; set; } = OperateBisicEventType.Null;

        /// <summary>
        /// 事件打开的页面
        /// </summary>
        public string OpenPage { get; set; }

        /// <summary>
        /// 事件进入的模块
        /// </summary>
        public string PushModule { get; set; }
    }
}
