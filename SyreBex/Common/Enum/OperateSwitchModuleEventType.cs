using SyreBex.Common.CustomCmd;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 模块切换事件
    /// </summary>
    public enum OperateSwitchModuleEventType
    {
        /// <summary>切换到传输列表</summary>
        [OperateEvent("切换到传输列表", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        SwitchDisk,
        /// <summary>关闭上传管理</summary>
        [OperateEvent("关闭上传管理", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        File_Upload_Close
    }
}
