using System;
using System.Windows.Media;

namespace SyreBex.Model
{
    /// <summary>
    /// 已绑定到云空间的设备列表数据绑定
    /// </summary>
    public class DeviceModel
    {
         
        /// <summary>
        /// 设备图标路径
        /// </summary>
        public Geometry Icon { get; set; } 

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 设备最后同步时间
        /// </summary>
        public string UpdateTime { get; set; } 

        /// <summary>
        /// 排序使用的时间
        /// </summary>
        public DateTime SortTime { get; set; } 
    }
}
