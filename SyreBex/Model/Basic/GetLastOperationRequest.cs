/*
 * Carries the record version to ask for, which is "2.0" unless changed.
 */
namespace SyreBex.Model.Basic
{
    public class GetLastOperationRequest
    {
        /// <summary>
        /// 查询最近备份操作记录版本;“2.0”返回记录按操作类型与设备Id归类
        /// “1.0”返回单条最新备份时间记录,已不再使用，默认传2.0
        /// </summary>
        public string version { get; set; } = "2.0";
    }
}
