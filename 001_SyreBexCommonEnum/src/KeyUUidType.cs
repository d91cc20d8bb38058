namespace SyreBex.Common.Enum
{
    /// <summary>
    /// CloudPhoto is 0 and is the default of an unset field. Drive is 1.
    /// </summary>
    public enum KeyUUidType
    {
        CloudPhoto,
        Drive
    }
}
