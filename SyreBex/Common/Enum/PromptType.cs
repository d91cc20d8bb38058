/*
 * Lists three prompt kinds, with implicit values 0 to 2 in declaration order.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 有未完成传输任务时的提示类型
    /// </summary>
    public enum PromptType
    {
        LoginIn,
        LoginOut,
        ChangeUser
    }
}
