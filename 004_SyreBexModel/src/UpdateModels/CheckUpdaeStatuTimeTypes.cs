namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// The moment at which an update check is triggered.
    /// </summary>
    public enum CheckUpdaeStatuTimeTypes
    {
        BeforeLogin = 0,
        Clocking = 1,
        AfterLogin = 2,
        Manual = 3
    }
}
