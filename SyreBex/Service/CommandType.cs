using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 发给同步进程的查询命令类别（经 IPC 发送，没有服务器地址）
    /// </summary>
    public enum CommandType
    {
        [BaseUplogType(UpLogType = UpLogType.SyncDiskLog)]
        GetFileTransStatus = 0
    }
}
