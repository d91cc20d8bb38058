namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// Numbering starts at 1, so a default of 0 matches no state.
    /// </summary>
    public enum UpdateStateTypes
    {
        NoNetork = 0x01,
        Forced   = 0x02,
        NoForced = 0x03,
        Newest   = 0x04,
        UnPositive = 0x05,
        ErrorParamete = 0x06,
        OperateException = 0x07
    }
}
