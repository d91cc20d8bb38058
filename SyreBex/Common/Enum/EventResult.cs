namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作日志的事件结果。Callers pass these in the same int argument where they otherwise
    /// write 1 for success and 0 for failure.
    /// </summary>
    public static class EventResult
    {
        public const int Success = 1;
    }
}
