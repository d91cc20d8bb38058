using SyreBex.Interface;

namespace SyreBex.Global
{
    /// <summary>
    /// The parts of the program that others call through an interface. Each part sets itself here
    /// when it is created (the main window sets App, QuerySpace and Upgrade, and so on); a part not
    /// created yet is null.
    /// </summary>
    public class AppManager
    {
        private static readonly AppManager _instance = new AppManager();

        private AppManager()
        {
        }

        public static AppManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 主窗口
        /// </summary>
        public IApp App { get; set; }

        /// <summary>
        /// 主窗口的视图模型：门户页业务类共用的状态
        /// </summary>
        public IGlobal Global { get; set; }

        /// <summary>
        /// 主窗口的视图模型：联系人导出
        /// </summary>
        public IContactsManager ContactsManager { get; set; }

        /// <summary>
        /// 相册图库
        /// </summary>
        public IGallery Gallery { get; set; }

        /// <summary>
        /// 相册列表
        /// </summary>
        public IGalleryAlbums GalleryAlbums { get; set; }

        /// <summary>
        /// 用户菜单和托盘菜单的操作
        /// </summary>
        public IMenuAction MenuAction { get; set; }

        /// <summary>
        /// 定时刷新云空间
        /// </summary>
        public IQuerySpace QuerySpace { get; set; }

        /// <summary>
        /// 音频播放
        /// </summary>
        public ISoundPlayManager SoundPlayManager { get; set; }

        /// <summary>
        /// 传输列表
        /// </summary>
        public ITransferManager TransferManager { get; set; }

        /// <summary>
        /// 显示升级窗口的窗口（登录窗口或主窗口）
        /// </summary>
        public IUpgrade Upgrade { get; set; }
    }
}
