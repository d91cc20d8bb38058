/*
 * Delete outcome: Success 0, Failed 1, PartFailed 2 by implicit numbering.
 */
namespace SyreBex.Common.Enum
{
    public enum DeleteResult
    {
        Success,
        Failed,
        PartFailed
    }
}
