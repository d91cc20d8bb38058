using System.Collections.Generic;

namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// 升级服务（CheckEx）的应答：status 为 "0" 时 components 为所查组件的最新版本，没有可用版本时为空
    /// </summary>
    public class CheckUpdateResponse
    {
        public string status { get; set; }

        public List<Component> components { get; set; }

        /// <summary>
        /// 组件的最新版本
        /// </summary>
        public class Component
        {
            public string componentID { get; set; }

            public string version { get; set; }

            public string description { get; set; }

            /// <summary>
            /// 是否强制升级
            /// </summary>
            public bool forceUpgrade { get; set; }

            /// <summary>
            /// 安装包下载地址
            /// </summary>
            public string url { get; set; }
        }
    }
}
