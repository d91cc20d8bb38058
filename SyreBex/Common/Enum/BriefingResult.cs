namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 简报执行结果
    /// </summary>
    public enum BriefingResult
    {
        Success,
        Failed
    }
}
