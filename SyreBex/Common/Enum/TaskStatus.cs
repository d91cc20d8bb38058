namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 传输任务状态，存入任务表的 TaskStatus 列。The task lists select finished rows with
    /// TaskStatus = 3, so Completed must stay 3; Complete is the same value under the name the
    /// download code uses.
    /// </summary>
    public enum TaskStatus
    {
        Waiting,
        Running,
        Pause,
        Completed = 3,
        Error,
        Complete = Completed
    }
}
