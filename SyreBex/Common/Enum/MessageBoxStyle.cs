namespace SyreBex.Common.Enum
{
    /// <summary>
    /// Normal is 0 and is the default. DockStyle is implicitly 1.
    /// </summary>
    public enum MessageBoxStyle
    {
        Normal = 0,
        DockStyle,

        /// <summary>
        /// Default is Normal (0) under another name. YesDefault (2) makes the confirm button the
        /// default one; orangeButton (3) shows the confirm button in orange.
        /// </summary>
        Default = Normal,
        YesDefault = 2,
        orangeButton
    }
}
