namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 功能模块Type
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// Login is 0 and the rest follow implicitly: Logout 1 through SyncDisk 12. Reordering or
        /// inserting members shifts every later value.
        /// </summary>
        Login = 0,
        Logout,
        Contacts,
        Memorandum,
        Gallery,
        SoundRecording,
        CloudDisk,
        LookupMyPhone,
        Global,
        Setting,
        Upgrade,
        Sqlite,
        SyncDisk
    }
}
