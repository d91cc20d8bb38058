using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    /// <summary>
    /// Under version 2.0 the list holds at most 73 entries.
    /// </summary>
    public class GetLastOperationResponse : BaseResponse
    {
        /// <summary>
        /// 最近操作记录，version为1.0时只返回10条，version为2.0时最多返回73条
        /// </summary>
        public List<OpRecord> opRecordList { get; set; }
    }

    /// <summary>
    /// 操作记录
    /// </summary>
    public class Operation
    {
        /// <summary>
        /// 操作的时间
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// 操作类型 操作类型:1：备份 2：恢复 3：删除
        /// </summary>
        public int operationType { get; set; }

        /// <summary>
        /// 操作的关联类型 操作的相关的数据类型 ，待扩展1图库,2记事本data;8:消息中心5:备份记录6:云盘
        /// 7:介质数据
        /// </summary>
        public int dataType { get; set; }

        /// <summary>
        /// 扩展字段
        /// 备份记录服务端生成(当前返回CBS代表该字段),格式：“备份记录服务端生成——服务类型—-备份任务id”，其中（服务类型--CBS）
        /// </summary>
        public string extend { get; set; }
    }

    /// <summary>
    /// 最近备份记录
    /// </summary>
    public class OpRecord
    {
        /// <summary>
        /// 设备Id, 手机上为IMEI
        /// </summary>
        public string deviceId { get; set; }

        /// <summary>
        /// 设备类型 1:手机, 2:平板, 3:PC
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// 终端型号
        /// </summary>
        public string terminalType { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string aliasName { get; set; }

        /// <summary>
        /// 针对备份记录中文时间字符串
        /// </summary>
        public string devDisplayName { get; set; }

        /// <summary>
        /// 针对操作记录，时间类型
        /// </summary>
        public string opTimeTag { get; set; }

        /// <summary>
        /// 操作的关联类型，当version为1.0时只返回5—备份记录
        /// 当version为2.0时：11:备份记录备份记录相关信息 12:Notepad相关信息 13:Gallery相关信息
        /// 15:其他备份记录信息,如果是11、12、13三个操作，则同时展示该次操作更新的信息
        /// </summary>
        public int dataType { get; set; }

        /// <summary>
        /// 操作类型，1：备份 2：恢复 3：删除
        /// </summary>
        public string opType { get; set; }

        /// <summary>
        /// 操作数量
        /// </summary>
        public string opCNT { get; set; }

        /// <summary>
        /// 操作数量的描述
        /// </summary>
        public string opDesc { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public string lastUpdateTime { get; set; }

        /// <summary>
        /// 设备分类根据deviceType计算得出，1为手机，2为tablet,3为PC
        /// </summary>
        public string deviceCategory { get; set; }
    }
}
