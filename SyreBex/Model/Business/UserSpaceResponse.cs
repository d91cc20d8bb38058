using System.Collections.Generic;

namespace SyreBex.Model.Business
{
    /// <summary>
    /// 用户空间响应实体
    /// </summary>
    public class UserSpaceResponse : BaseBusinessResponse
    {
        /// <summary>
        /// 包总容量
        /// </summary>
        public string totalSpace { get; set; }

        /// <summary>
        /// 包到期时间
        /// </summary>
        public string packageEndTime { get; set; }

        /// <summary>
        /// 是否连续包月
        /// </summary>
        public int isMonthPay { get; set; }

        /// <summary>
        /// 总使用量后台传入
        /// 总计已用空间，其值为各个服务已用空间之和，与UsedSpaceList定义中的wr字段类型一致
        /// </summary>
        public string usedSpace { get; set; }

        /// <summary>
        /// 各服务已用空间信息列表
        /// </summary>
        public List<UsedSpace> userSpace { get; set; }

        /// <summary>
        /// 备份记录大小
        /// </summary>
        public string serviceSpace { get; set; }
    }

    /// <summary>
    /// 服务已用空间详情
    /// </summary>
    public class UsedSpace
    {
        /// <summary>
        /// 服务类型,当前服务类型：
        /// 通知中心：2。
        /// 备份记录：3。
        /// </summary>
        public int serviceType { get; set; }

        /// <summary>
        /// 如果是备份记录的版本号：
        /// 空间版本号，用于专属通知中心区分MK或者SMK空间，1用于区分smk，本次实现sms和callLogMK空间统计，当时对云空间中的备份记录、未读消息、短信、联系人、通话记录以Gallery、Notepad、CBS和blockList的形式区分。
        /// 注：默认取1
        /// </summary>
        public string serviceVersion { get; set; }

        /// <summary>
        /// 如果是备份记录：
        /// 服务已用空间，单位为Byte
        /// </summary>
        public string serviceSpace { get; set; }

        /// <summary>
        /// 如果是备份记录：
        /// 服务名称，用于前端展示
        /// </summary>
        public string serviceDisplayName { get; set; }

        /// <summary>
        /// 查询记录的总数
        /// </summary>
        public int serviceCNT { get; set; }

        /// <summary>
        /// 如果是备份记录
        /// 普通备份记录个数
        /// </summary>
        public int serviceNormalCNT { get; set; }

        /// <summary>
        /// 如果是备份记录
        /// 删除的或者过期的备份记录的个数
        /// </summary>
        public int serviceRecycleCNT { get; set; }

        /// <summary>
        /// 如果是备份记录：
        /// 设备信息
        /// </summary>
        public List<DeviceSpace> deviceSpace { get; set; }
    }

    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceSpace
    {
        /// <summary>
        /// 如果是备份记录：
        /// 设备Id,手机上为IMEI
        /// </summary>
        public string deviceId { get; set; }

        /// <summary>
        /// 如果是备份记录：
        /// 设备类型, 1:手机, 2:平板, 3:PC
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// 备份记录时：设备名称
        /// </summary>
        public string deviceDisplayName { get; set; }

        /// <summary>
        /// 备份记录时：服务使用空间
        /// </summary>
        public string serviceSpace { get; set; }

        /// <summary>
        /// 备份记录查询的总数
        /// </summary>
        public int serviceCNT { get; set; }
    }
}
