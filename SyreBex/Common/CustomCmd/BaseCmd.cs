/*
 * Categories that OperateEvent attributes assign to logged events through BaseType. The members
 * take values from zero in listed order, so inserting one renumbers all members after it.
 */
namespace SyreBex.Common.CustomCmd
{
    /// <summary>
    /// 操作事件大类，由 OperateEvent 特性的 BaseType 指定
    /// </summary>
    public enum BaseCmd
    {
        PCOperate,
        Setting,
        Lead,
        Collection,
        Pay,
        UpgradeInstall,
        DownloadManagement,
        UploadManagement,
        SpaceManagement,
        Gallery,
        GalleryDelete,
        GalleryOther,
        Contact,
        Notepad,
        Recorder,
        Mobile,
        FeedBack,
        Other
    }
}
