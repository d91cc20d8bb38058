using System;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 云空间类型
    /// </summary>
    public enum CloudSpaceType
    {
        /// <summary>
        /// 联系人
        /// </summary>
        Contact,
        /// <summary>
        /// 备忘录
        /// </summary>
        Notepad,
        /// <summary>
        /// 图库
        /// </summary>
        Gallery,
        /// <summary>
        /// 云盘
        /// </summary>
        CloudDisk,
        /// <summary>
        /// 录音
        /// </summary>
        Recorder,
        /// <summary>
        /// 备份
        /// </summary>
        CloudBackUp,
        /// <summary>
        /// 浏览器
        /// </summary>
        Browser,
        /// <summary>
        /// 查找手机
        /// </summary>
        FindMyPhone,
        /// <summary>
        /// 骚扰拦截
        /// </summary>
        HarassmentInterception,
        /// <summary>
        /// 消息
        /// </summary>
        Message,
        /// <summary>
        /// 电话
        /// </summary>
        Phone,
        /// <summary>
        /// These two get implicit values after Phone (10): Wlan is 11 and Calendar is 12. Put new
        /// members after Calendar, or every value below the insertion point shifts.
        /// </summary>
        Wlan,
        Calendar,
        /// <summary>
        /// 家庭共享空间（13）
        /// </summary>
        Family
    }
}
