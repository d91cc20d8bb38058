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
        OperateException = 0x07,

        /// <summary>
        /// Check and download results, numbered on from 8 in this order. UserIgnore and
        /// UserIngnore share a switch, so they stay two values.
        /// </summary>
        CheckError,
        Timeout,
        HasNewer,
        NoNewer,
        BetterMust,
        UserIgnore,
        UserIngnore,
        Download,
        CheckForUpdates_NoConnection,
        CheckForUpdates_ConnectionFailed,
        CheckForUpdates_Found_Latest,
        CheckForUpdates_Downloading,
        CheckForUpdates_UpToDate,
        CheckForUpdates_NotNeedUpdate,
        CheckForUpdates_SameToDownLoadFile
    }
}
