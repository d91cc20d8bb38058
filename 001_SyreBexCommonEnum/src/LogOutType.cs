namespace SyreBex.Common.Enum
{
    /// <summary>
    /// SWITCH_ACCOUNT is 0 and is the default of an unset field. LOGOUT_ACCOUNT is 1.
    /// </summary>
    public enum LogOutType
    {
        SWITCH_ACCOUNT,
        LOGOUT_ACCOUNT
    }
}
