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
        SyncDisk,

        /// <summary>
        /// 日志模块：the modules that log calls name. They follow SyncDisk implicitly, from All
        /// 13 to UpdateService 36. MediaAlbum's name also names the album plug-in assembly
        /// ("Cloud.MediaAlbum.dll").
        /// </summary>
        All,
        App,
        Base,
        General,
        Service,
        ClientInit,
        UserInterface,
        ModuleMainWdinow,
        PcApplication,
        PcclientsBusiness,
        Portal,
        MyCloud,
        CloudStorage,
        CloudSuit_Client,
        CloudPhoto,
        MediaAlbum,
        Picture,
        LocalFolder,
        Upload,
        UploadModule,
        SDiskCS,
        PC_CLOD,
        Feedback,
        UpdateService
    }
}
