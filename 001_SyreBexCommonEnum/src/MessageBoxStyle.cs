namespace SyreBex.Common.Enum
{
    /// <summary>
    /// Normal is 0 and is the default. DockStyle is implicitly 1.
    /// </summary>
    public enum MessageBoxStyle
    {
        Normal = 0,
        DockStyle
    }
}
