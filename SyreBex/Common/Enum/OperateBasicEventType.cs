/*
 * Three enums name reported operation events, and each member except Null carries an OperateEvent
 * attribute. The attribute holds a label, a BaseCmd category and, where set, currentModule,
 * OpenPage, PushModule or a ResidenceBegin start event. OperateBisicEventType reserves Null = -1
 * before PCRun = 0, and every later member numbers itself implicitly, so inserting or moving one
 * renumbers all that follow. ResidenceBegin points a member at an earlier OperateBisicEventType
 * member, for example PCOperateLogin to PCRun and OperateSpecialEventType.PCOperateExit to
 * PCOperateLogin. Labels repeat within and across the enums, so the enum type and member identify
 * an event, not the label text.
 */
using SyreBex.Common.CustomCmd;
using System;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 管家上报事件
    /// </summary>
    public enum OperateBisicEventType
    {
        /// <summary>
        /// 用于避免 order中第一个元素为0 导致序列化时order报错,对应操作事件中的理念起点
        /// </summary>
        Null = -1,

        /// <summary>
        /// 程序启动
        /// </summary>
        [OperateEvent("程序启动", currentModule = "Login", BaseType = BaseCmd.PCOperate)]
        PCRun = 0,

        /// <summary>
        /// 用户登录
        /// </summary>
        [OperateEvent("用户登录", currentModule = "Home", ResidenceBegin = OperateBisicEventType.PCRun, BaseType = BaseCmd.PCOperate)]
        PCOperateLogin,

        /// <summary>
        /// 客户端最大化
        /// </summary>
        [OperateEvent("客户端最大化", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCOperateMaximize,

        /// <summary>
        /// PC首页活动弹窗显示
        /// </summary>
        [OperateEvent("PC首页活动弹窗显示", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCAdvertisementShow,

        /// <summary>
        /// PC首页活动弹窗显示
        /// </summary>
        [OperateEvent("PC首页活动弹窗显示", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCAdvertisementMessage,

        /// <summary>
        /// PC首页活动弹窗拉起付费升级页面
        /// </summary>
        [OperateEvent("PC首页活动弹窗拉起付费升级页面", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCAdvertisementClick,

        /// <summary>
        /// PC首页付费入口点击
        /// </summary>
        [OperateEvent("PC首页付费入口点击", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCAdvertisementEnterClick,

        /// <summary>
        /// PC权益活动消息点击
        /// </summary>
        [OperateEvent("PC权益活动消息点击", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCAdvertisementMessageClick,

        /// <summary>
        /// 客户端还原
        /// </summary>
        [OperateEvent("客户端还原", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PCOperateRestore,
        
        /// <summary>
        /// 打开设置
        /// </summary>
        [OperateEvent("打开设置", currentModule = "Home", OpenPage = "Setting_common", PushModule = "Setting", BaseType = BaseCmd.PCOperate)]
        Settings,
        
        /// <summary>
        /// 打开关于
        /// </summary>
        [OperateEvent("打开关于", currentModule = "Home", PushModule = "About", BaseType = BaseCmd.PCOperate)]
        About,
        /// <summary>
        /// 打开问题反馈
        /// </summary>
        [OperateEvent("打开问题反馈", currentModule = "Home", PushModule = "FeedBack",BaseType = BaseCmd.PCOperate)]
        FeedBack,

        /// <summary>
        /// 打开传输管理
        /// </summary>
        [OperateEvent("打开传输管理", currentModule = "Home", PushModule = "DownloadManagement", BaseType = BaseCmd.PCOperate)]
        TransferWindow,

        #region 反馈

        /// <summary>
        /// 提交反馈
        /// </summary>
        [OperateEvent("提交反馈", currentModule = "FeedBack", BaseType = BaseCmd.FeedBack)]
        FeedBack_Commit,
        #endregion

        #region 下载管理

        /// <summary>
        /// 开始/暂停全部下载
        /// </summary>
        [OperateEvent("开始/暂停全部下载", currentModule = "DownloadManagement_DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_StartOrPauseAll,
        /// <summary>
        /// 取消全部下载
        /// </summary>
        [OperateEvent("取消全部下载", currentModule = "DownloadManagement_DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_CancelAll,
        /// <summary>
        /// 开始/暂停下载任务
        /// </summary>
        [OperateEvent("开始/暂停下载任务", currentModule = "DownloadManagement_DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_StartOrPause,
        /// <summary>
        /// 取消下载任务
        /// </summary>
        [OperateEvent("取消下载任务", currentModule = "DownloadManagement_DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_Cancel,
        /// <summary>
        /// 清空记录
        /// </summary>
        [OperateEvent("清空记录", currentModule = "DownloadManagement_CompleteList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_ClearRecord,
        /// <summary>
        /// 打开所在文件夹
        /// </summary>
        [OperateEvent("打开所在文件夹", currentModule = "DownloadManagement_CompleteList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_OpenFolder,
        /// <summary>
        /// 清除下载记录
        /// </summary>
        [OperateEvent("清除下载记录", currentModule = "DownloadManagement_CompleteList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_ClearTask,

        #endregion

        #region 上传管理

        /// <summary>
        /// 收起上传管理
        /// </summary>
        [OperateEvent("收起上传管理", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_Collapse,
        /// <summary>
        /// 开始/暂停全部上传
        /// </summary>
        [OperateEvent("开始/暂停全部上传", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_StartOrPauseAll,
        /// <summary>
        /// 取消全部上传
        /// </summary>
        [OperateEvent("取消全部上传", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_CancelAll,
        /// <summary>
        /// 开始/暂停上传
        /// </summary>
        [OperateEvent("开始/暂停上传", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_StartOrPause,
        /// <summary>
        /// 取消上传
        /// </summary>
        [OperateEvent("取消上传", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_Cancel,

        #endregion

        #region 设置
        /// <summary>
        /// 检测更新
        /// </summary>
        [OperateEvent("检测更新", currentModule = "Setting_Common", BaseType = BaseCmd.Setting)]
        Setting_CheckForUpdates,
        /// <summary>
        /// 重置数据库
        /// </summary>
        [OperateEvent("重置数据库", currentModule = "Setting_Others", BaseType = BaseCmd.Setting)]
        Setting_ResetDatabase,
        /// <summary>
        /// 语言切换
        /// </summary>
        [OperateEvent("语言切换", currentModule = "Setting_Others", BaseType = BaseCmd.Setting)]
        Setting_ChangeLanguage,

        #endregion

        #region 联系人

        /// <summary>
        /// 进入联系人
        /// </summary>
        [OperateEvent("进入联系人", currentModule = "Contact", BaseType = BaseCmd.Contact)]
        Contact_Enter,
        /// <summary>
        /// 联系人导出
        /// </summary>
        [OperateEvent("联系人导出", currentModule = "Contact", BaseType = BaseCmd.Contact)]
        Contact_export,
        #endregion

        #region 备忘录

        /// <summary>
        /// 进入备忘录
        /// </summary>
        [OperateEvent("进入备忘录", currentModule = "Notepad", BaseType = BaseCmd.Notepad)]
        Notepad_Enter,

        #endregion

        #region 声音录音

        /// <summary>
        /// 进入录音
        /// </summary>
        [OperateEvent("进入录音", currentModule = "Recorder", BaseType = BaseCmd.Recorder)]
        Recorder_Enter,
        /// <summary>
        /// 录音下载
        /// </summary>
        [OperateEvent("录音下载", currentModule = "Recorder", BaseType = BaseCmd.Recorder)]
        Recorder_Download,
        /// <summary>
        /// 录音播放
        /// </summary>
        [OperateEvent("录音播放", currentModule = "Recorder", BaseType = BaseCmd.Recorder)]
        Recorder_Play,
        /// <summary>
        /// 录音播放结束
        /// </summary>
        [OperateEvent("录音播放结束", currentModule = "Recorder", BaseType = BaseCmd.Recorder)]
        Recorder_End,
        /// <summary>
        /// 录音播放暂停
        /// </summary>
        [OperateEvent("录音播放暂停", currentModule = "Recorder", BaseType = BaseCmd.Recorder)]
        Recorder_Pause,
        /// <summary>
        /// 录音播放恢复
        /// </summary>
        [OperateEvent("录音播放恢复", currentModule = "Recorder", BaseType = BaseCmd.Recorder)]
        Recorder_Resume,

        #endregion

        #region 云盘

        /// <summary>
        /// 进入云盘
        /// </summary>
        [OperateEvent("进入云盘", currentModule = "Collection", BaseType = BaseCmd.Collection)]
        Collection_Enter,
        /// <summary>
        /// 上传文件
        /// </summary>
        [OperateEvent("上传文件", currentModule = "Collection", BaseType = BaseCmd.Collection)]
        Collection_UploadFiles,
        /// <summary>
        /// 上传文件夹
        /// </summary>
        [OperateEvent("上传文件夹", currentModule = "Collection", BaseType = BaseCmd.Collection)]
        Collection_UploadFolder,

        /// <summary>
        /// 下载文件
        /// </summary>
        [OperateEvent("下载文件", currentModule = "Collection", BaseType = BaseCmd.Collection)]
        Collection_DownloadFiles,
        /// <summary>
        /// 下载文件夹
        /// </summary>
        [OperateEvent("下载文件夹", currentModule = "Collection", BaseType = BaseCmd.Collection)]
        Collection_DownloadFolder,


        #endregion

        #region 手机查找

        /// <summary>
        /// 进入查找手机
        /// </summary>
        [OperateEvent("进入查找手机", currentModule = "Mobile", BaseType = BaseCmd.Mobile)]
        Mobile_Enter,

        #endregion

        #region 图库

        /// <summary>
        /// 进入图库
        /// </summary>
        [OperateEvent("进入图库", currentModule = "Gallery", BaseType = BaseCmd.GalleryOther)]
        Gallery_Enter,

        /// <summary>
        /// 图库加载完成
        /// </summary>
        [OperateEvent("图库加载完成", currentModule = "Gallery", BaseType = BaseCmd.GalleryOther)]
        Gallery_Loaded,

        /// <summary>
        /// 新建相册
        /// </summary>
        [OperateEvent("新建相册", BaseType = BaseCmd.GalleryOther)]
        Gallery_AlbumCreate,
        /// <summary>
        /// 相册重命名
        /// </summary>
        [OperateEvent("相册重命名", BaseType = BaseCmd.GalleryOther)]
        Gallery_AlbumRename,
        /// <summary>
        /// 删除相册
        /// </summary>
        [OperateEvent("删除相册", BaseType = BaseCmd.GalleryDelete)]
        Gallery_AlbumDelete,

        /// <summary>
        /// 回收站图片恢复
        /// </summary>
        [OperateEvent("回收站图片恢复", BaseType = BaseCmd.Gallery)]
        Gallery_RecycleRestore,

        /// <summary>
        /// 回收站图片删除
        /// </summary>
        [OperateEvent("回收站图片删除", BaseType = BaseCmd.GalleryDelete)]
        Gallery_RecycleDelete,
        /// <summary>
        /// 回收站清空
        /// </summary>
        [OperateEvent("回收站清空", BaseType = BaseCmd.GalleryDelete)]
        Gallery_RecycleClear,

        /// <summary>
        /// 大图加载完成
        /// </summary>
        [OperateEvent("大图加载完成", BaseType = BaseCmd.GalleryOther)]
        Gallery_LCDLoaded,
        /// <summary>
        /// 图片收藏/取消收藏
        /// </summary>
        [OperateEvent("图片收藏/取消收藏", BaseType = BaseCmd.GalleryOther)]
        Gallery_SetFavorite,
        /// <summary>
        /// 图片旋转
        /// </summary>
        [OperateEvent("图片旋转", BaseType = BaseCmd.GalleryOther)]
        Gallery_Rotate,
        /// <summary>
        /// 图片属性查看
        /// </summary>
        [OperateEvent("图片属性查看", BaseType = BaseCmd.GalleryOther)]
        Gallery_ShowPrompt,
        /// <summary>
        /// 图片选中切换
        /// </summary>
        [OperateEvent("图片选中切换", BaseType = BaseCmd.GalleryOther)]
        Gallery_ChangeCheck,

        /// <summary>
        /// 图库上传
        /// </summary>
        [OperateEvent("图库上传", BaseType = BaseCmd.Gallery)]
        Gallery_Upload,
        /// <summary>
        /// 图库下载
        /// </summary>
        [OperateEvent("图库下载", BaseType = BaseCmd.Gallery)]
        Gallery_Download,
        /// <summary>
        /// 图片移动
        /// </summary>
        [OperateEvent("图片移动", BaseType = BaseCmd.GalleryOther)]
        Gallery_Move,
        /// <summary>
        /// 图片删除
        /// </summary>
        [OperateEvent("图片删除", BaseType = BaseCmd.GalleryDelete)]
        Gallery_Delete,

        /// <summary>
        /// 布局缩放
        /// </summary>
        [OperateEvent("布局缩放", BaseType = BaseCmd.GalleryOther)]
        Gallery_LayoutScaling,
        /// <summary>
        /// 布局缩放最大
        /// </summary>
        [OperateEvent("布局缩放最大", BaseType = BaseCmd.GalleryOther)]
        Gallery_LayoutMax,
        /// <summary>
        /// 布局缩放最小
        /// </summary>
        [OperateEvent("布局缩放最小", BaseType = BaseCmd.GalleryOther)]
        Gallery_LayoutMin,
        /// <summary>
        /// 图库选择日期
        /// </summary>
        [OperateEvent("图库选择日期", BaseType = BaseCmd.GalleryOther)]
        Gallery_DataPick,
        /// <summary>
        /// 选择日期下所有图片
        /// </summary>
        [OperateEvent("选择日期下所有图片", BaseType = BaseCmd.GalleryOther)]
        Gallery_DataPickerCheck,
        /// <summary>
        /// 取消选择日期下所有图片
        /// </summary>
        [OperateEvent("取消选择日期下所有图片", BaseType = BaseCmd.GalleryOther)]
        Gallery_DataPickerUnCheck,
        /// <summary>
        /// 取消选择
        /// </summary>
        [OperateEvent("取消选择", BaseType = BaseCmd.GalleryOther)]
        Gallery_UnCheck,
        /// <summary>
        /// 页面滚动
        /// </summary>
        [OperateEvent("页面滚动", BaseType = BaseCmd.GalleryOther)]
        Gallery_Page,

        /// <summary>
        /// 视频播放
        /// </summary>
        [OperateEvent("视频播放", BaseType = BaseCmd.GalleryOther)]
        Gallery_VideoPlay,
        /// <summary>
        /// 视频暂停
        /// </summary>
        [OperateEvent("视频暂停", BaseType = BaseCmd.GalleryOther)]
        Gallery_VideoPause,
        /// <summary>
        /// 视频恢复
        /// </summary>
        [OperateEvent("视频恢复", BaseType = BaseCmd.GalleryOther)]
        Gallery_VideoResume,
        /// <summary>
        /// 视频结束
        /// </summary>
        [OperateEvent("视频结束", BaseType = BaseCmd.GalleryOther)]
        Gallery_VideoStop,
        /// <summary>
        /// 视频播放时长
        /// </summary>
        [OperateEvent("视频播放时长", BaseType = BaseCmd.GalleryOther)]
        Gallery_VideoPlayDuration,

        #endregion

        #region 空间管理

        /// <summary>
        /// 打开空间管理
        /// </summary>
        [OperateEvent("打开空间管理", currentModule = "Home", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement,

        /// <summary>
        /// 删除备份
        /// </summary>
        [OperateEvent("删除备份", currentModule = "Home", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_DeleteBackup,

        /// <summary>
        /// 全部删除
        /// </summary>
        [OperateEvent("全部删除", currentModule = "Home", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_DeleteAll,

        #endregion

        #region 升级安装

        /// <summary>
        /// 取消/关闭升级
        /// </summary>
        [OperateEvent("取消/关闭升级", BaseType = BaseCmd.UpgradeInstall)]
        Upgrade_Cancle,
        /// <summary>
        /// 继续安装
        /// </summary>
        [OperateEvent("继续安装", BaseType = BaseCmd.UpgradeInstall)]
        Upgrade_ContinueInstall,
        /// <summary>
        /// 立即升级
        /// </summary>
        [OperateEvent("立即升级", BaseType = BaseCmd.UpgradeInstall)]
        Upgrade_Immediately,

        /// <summary>
        /// 开始安装
        /// </summary>
        [OperateEvent("开始安装", BaseType = BaseCmd.UpgradeInstall)]
        InStall_Start,
        /// <summary>
        /// 覆盖安装
        /// </summary>
        [OperateEvent("覆盖安装", BaseType = BaseCmd.UpgradeInstall)]
        InStall_Overlay,
        /// <summary>
        /// 结束/关闭
        /// </summary>
        [OperateEvent("结束/关闭", BaseType = BaseCmd.UpgradeInstall)]
        InStall_Close,


        /// <summary>
        /// 升级安装
        /// </summary>
        [OperateEvent("升级安装", BaseType = BaseCmd.UpgradeInstall)]
        InStallByUpdate,
        #endregion

        #region 引导页

        /// <summary>
        /// 更改位置
        /// </summary>
        [OperateEvent("更改位置", BaseType = BaseCmd.Lead)]
        Lead_ChangFolderLocation,
        /// <summary>
        /// 选择我的文档添加到云盘文件夹
        /// </summary>
        [OperateEvent("选择我的文档添加到云盘文件夹", BaseType = BaseCmd.Lead)]
        Lead_SelectMyDocumentsToCollectionFolder,
        /// <summary>
        /// 选择桌面添加到云盘文件夹
        /// </summary>
        [OperateEvent("选择桌面添加到云盘文件夹", BaseType = BaseCmd.Lead)]
        Lead_SelectDeskTopToCollectionFolder,
        /// <summary>
        /// 立即开启
        /// </summary>
        [OperateEvent("立即开启", BaseType = BaseCmd.Lead)]
        Lead_ImmediatelyEnable,
        /// <summary>
        /// 稍后在设置中开启。
        /// </summary>
        [OperateEvent("稍后在设置中开启", BaseType = BaseCmd.Lead)]
        Lead_LaterInSettingsEnable,
        /// <summary>
        /// 打开华为云盘
        /// </summary>
        [OperateEvent("打开华为云盘", BaseType = BaseCmd.Lead)]
        Lead_OpenCollection,
        /// <summary>
        /// 稍后前往
        /// </summary>
        [OperateEvent("稍后前往", BaseType = BaseCmd.Lead)]
        Lead_LaterTo,
        #endregion

        #region 设置

        /// <summary>
        /// 更改位置
        /// </summary>
        [OperateEvent("更改位置",BaseType = BaseCmd.Setting)]
        Setting_ChangFolderLocation,
        /// <summary>
        /// 选择我的文档添加到云盘文件夹
        /// </summary>
        [OperateEvent("选择我的文档添加到云盘文件夹",BaseType = BaseCmd.Setting)]
        Setting_SelectMyDocumentsToCollectionDiskFolder,
        /// <summary>
        /// 选择桌面添加到云盘文件夹
        /// </summary>
        [OperateEvent("选择桌面添加到云盘文件夹", BaseType = BaseCmd.Setting)]
        Setting_SelectDeskTopToCollectionFolder,
        /// <summary>
        /// 确定关闭云盘文件夹
        /// </summary>
        [OperateEvent("确定关闭云盘文件夹",BaseType = BaseCmd.Setting)]
        Setting_ConfirmDisableCollection,
        /// <summary>
        /// 确定取消桌面/文档同步
        /// </summary>
        [OperateEvent("确定取消桌面/文档同步",BaseType = BaseCmd.Setting)]
        Setting_ConfirmCancelDesktopOrMyDocumentsSync,
        /// <summary>
        /// 同步盘状态
        /// </summary>
        [OperateEvent("同步盘状态", BaseType = BaseCmd.Setting)]
        Setting_FolderState,
        #endregion

        #region 云盘文件夹弹框

        /// <summary>
        /// 开启云盘文件夹
        /// </summary>
        [OperateEvent("开启云盘文件夹", BaseType = BaseCmd.Collection)]
        Collection_EnableFolder,

        /// <summary>
        /// 打开云盘文件夹
        /// </summary>
        [OperateEvent("打开云盘文件夹",BaseType = BaseCmd.Collection)]
        Collection_OpenFolder,

        #endregion

        #region 支付

        /// <summary>
        /// 进入支付入口
        /// </summary>
        [OperateEvent("进入支付入口", BaseType = BaseCmd.Pay)]
        Pay_Enter,
        /// <summary>
        /// 退出支付
        /// </summary>
        [OperateEvent("退出支付", BaseType = BaseCmd.Pay)]
        Pay_Leave,

        #endregion

        #region 退出客户端弹框

        /// <summary>
        /// 退出客户端弹框
        /// </summary>
        [OperateEvent("退出客户端弹框", BaseType = BaseCmd.PCOperate)]
        LogOutCollectionStopSync_Message,

        /// <summary>
        /// 确认退出客户端
        /// </summary>
        [OperateEvent("确认退出客户端", BaseType = BaseCmd.PCOperate)]
        Confirm_LogOutCollectionStopSync,

        #endregion

        #region 退出客户端有未完成传输任务弹框

        /// <summary>
        /// 退出客户端有未完成传输任务弹框
        /// </summary>
        [OperateEvent("退出客户端有未完成传输任务弹框", BaseType = BaseCmd.PCOperate)]
        LogOutWithUnFinishedTransferTasks_Message,

        /// <summary>
        /// 有未完成传输任务确认退出客户端
        /// </summary>
        [OperateEvent("有未完成传输任务确认退出客户端", BaseType = BaseCmd.PCOperate)]
        Confirm_LogOutWithUnFinishedTransferTasks,

        #endregion

        #region 切换账号有未完成传输任务弹框

        /// <summary>
        /// 切换账号有未完成传输任务弹框
        /// </summary>
        [OperateEvent("切换账号有未完成传输任务弹框", BaseType = BaseCmd.PCOperate)]
        SwitchAccountWithUnFinishedTransferTasks_Message,

        /// <summary>
        /// 确认切换账号
        /// </summary>
        [OperateEvent("确认切换账号", BaseType = BaseCmd.PCOperate)]
        Confirm_SwitchAccountWithUnFinishedTransferTasks,

        #endregion

        #region 切换账号弹框

        /// <summary>
        /// 切换账号弹框
        /// </summary>
        [OperateEvent("切换账号弹框", BaseType = BaseCmd.PCOperate)]
        SwitchAccountCollectionStopSync_Message,

        /// <summary>
        /// 确认切换账号
        /// </summary>
        [OperateEvent("确认切换账号", BaseType = BaseCmd.PCOperate)]
        Confirm_SwitchAccountCollectionStopSync

        #endregion

        ,

        #region 提示登录账户与电脑管家不同

        /// <summary>
        /// 提示登录账户与电脑管家不同
        /// </summary>
        [OperateEvent("提示登录账户与电脑管家不同",BaseType = BaseCmd.PCOperate)]
        LoginAccountDiffWithPCManager_Message,

        /// <summary>
        /// 通过电脑管家登录成功
        /// </summary>
        [OperateEvent("通过电脑管家登录成功",BaseType = BaseCmd.PCOperate)]
        LoginSuccessByPCManager,

        #endregion

        #region 访问首页

        /// <summary>
        /// 访问首页
        /// </summary>
        [OperateEvent("访问首页", currentModule = "Home", BaseType = BaseCmd.Other)]
        PCHome_Enter,
       
        /// <summary>
        /// 右键拉起托盘
        /// </summary>
        [OperateEvent("右键拉起托盘", currentModule = "Home", BaseType = BaseCmd.Other)]
        CloudTray_Show,
        /// <summary>
        /// 通过桌面快捷方式启动客户端
        /// </summary>
        [OperateEvent("通过桌面快捷方式启动客户端", currentModule = "Home", BaseType = BaseCmd.Other)]
        PCRun_DeskTop,
        /// <summary>
        /// 通过开始菜单启动客户端
        /// </summary>
        [OperateEvent("通过开始菜单启动客户端", currentModule = "Home", BaseType = BaseCmd.Other)]
        PCRun_StartMenu,
        /// <summary>
        /// 开机自启动
        /// </summary>
        [OperateEvent("开机自启动", currentModule = "Home", BaseType = BaseCmd.Other)]
        PCRun_AutoStart,
        /// <summary>
        /// 设备预装
        /// </summary>
        [OperateEvent("设备预装", currentModule = "InStall", BaseType = BaseCmd.UpgradeInstall)]
        Pre_InStall,
        /// <summary>
        /// 登录帐号
        /// </summary>
        [OperateEvent("登录帐号", currentModule = "Login",BaseType = BaseCmd.Other)]
        LoginCloud,//登录帐号
        /// <summary>
        /// 显示托盘
        /// </summary>
        [OperateEvent("显示托盘", currentModule = "Setting", BaseType = BaseCmd.Other)]
        Setting_ShowGalvorioDriveTray,//显示托盘
        /// <summary>
        /// 不显示托盘
        /// </summary>
        [OperateEvent("不显示托盘", currentModule = "Setting", BaseType = BaseCmd.Other)]
        Setting_HideGalvorioDriveTray,//不显示托盘
        /// <summary>
        /// 视频播放失败
        /// </summary>
        [OperateEvent("视频播放失败", currentModule = "Gallery", BaseType = BaseCmd.Gallery)]
        Gallery_PlayVideoFail,//视频播放失败
        /// <summary>
        /// 安装失败
        /// </summary>
        [OperateEvent("安装失败", currentModule = "InStall", BaseType = BaseCmd.UpgradeInstall)]
        Install_Fail,//安装失败
        /// <summary>
        /// 卸载失败
        /// </summary>
        [OperateEvent("卸载失败", currentModule = "InStall", BaseType = BaseCmd.UpgradeInstall)]
        Uninstall_Fail,//卸载失败
        /// <summary>
        /// 更改同步盘路径失败
        /// </summary>
        [OperateEvent("更改同步盘路径失败", currentModule = "Setting", BaseType = BaseCmd.Setting)]
        Setting_ChangeSyncFolderFail,//更改同步盘路径失败
        /// <summary>
        /// 资源管理器状态条，未登录时，点击立即登录
        /// </summary>
        [OperateEvent("资源管理器状态条，未登录时，点击立即登录", currentModule = "Login", BaseType = BaseCmd.Other)]
        ExplorerStatusBar_LoginImmediately,//资源管理器状态条，未登录时，点击立即登录
        /// <summary>
        /// 新建相册失败
        /// </summary>
        [OperateEvent("新建相册失败", currentModule = "Gallery", BaseType = BaseCmd.Gallery)]
        Gallery_AddAlbumFail,//新建相册失败
        /// <summary>
        /// LCD图加载失败
        /// </summary>
        [OperateEvent("LCD图加载失败", currentModule = "Gallery", BaseType = BaseCmd.Other)]
        Gallery_LCDLoadedFail,//LCD图加载失败
        /// <summary>
        /// 自动开启未完成的传输任务
        /// </summary>
        [OperateEvent("自动开启未完成的传输任务", currentModule = "Gallery", BaseType = BaseCmd.Other)]
        Setting_AutoStartUnfinishTransferTask,
        #endregion

        #region 其他事件

        /// <summary>
        /// 主窗口加载
        /// </summary>
        [OperateEvent("主窗口加载", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        GALLERY,
        /// <summary>
        /// 活动弹窗将要推荐
        /// </summary>
        [OperateEvent("活动弹窗将要推荐", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ACTPROWIN_WILL_RECOMMENDE,
        /// <summary>
        /// 活动弹窗已推荐
        /// </summary>
        [OperateEvent("活动弹窗已推荐", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ACTPROWIN_DID_RECOMMENDE,
        /// <summary>
        /// 有未完成传输任务时退出登录
        /// </summary>
        [OperateEvent("有未完成传输任务时退出登录", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        LOGOUT,
        /// <summary>
        /// 收起上传管理
        /// </summary>
        [OperateEvent("收起上传管理", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        COLLAPSE_UPLOADMANAGEMENT,
        /// <summary>
        /// 关闭主窗口
        /// </summary>
        [OperateEvent("关闭主窗口", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        CloseMainWindow,
        /// <summary>
        /// 关闭云盘文件夹并退出
        /// </summary>
        [OperateEvent("关闭云盘文件夹并退出", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        CloseSyncDisk,
        /// <summary>
        /// 后台运行客户端
        /// </summary>
        [OperateEvent("后台运行客户端", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        RunClientOnBackground,
        /// <summary>
        /// 不再提醒
        /// </summary>
        [OperateEvent("不再提醒", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        NoAlarm,
        /// <summary>
        /// 还原主窗口
        /// </summary>
        [OperateEvent("还原主窗口", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        RestartMainWindow,
        /// <summary>
        /// 点击任务栏图标显示主窗口
        /// </summary>
        [OperateEvent("点击任务栏图标显示主窗口", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ClickTaskBarIconToMaximize,
        /// <summary>
        /// 确认退出登录
        /// </summary>
        [OperateEvent("确认退出登录", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ClickConfirmToLogout,
        /// <summary>
        /// 退出登录提示
        /// </summary>
        [OperateEvent("退出登录提示", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OperateLogoutNoifyingEvent,
        /// <summary>
        /// 退出登录提示确认
        /// </summary>
        [OperateEvent("退出登录提示确认", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OperateLogoutConfirmEvent,
        /// <summary>
        /// 新手引导
        /// </summary>
        [OperateEvent("新手引导", currentModule = "Home", BaseType = BaseCmd.Lead)]
        Navigation,
        /// <summary>
        /// 打开传输列表
        /// </summary>
        [OperateEvent("打开传输列表", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        TrafficMove,
        /// <summary>
        /// 打开设置
        /// </summary>
        [OperateEvent("打开设置", currentModule = "Home", BaseType = BaseCmd.Setting)]
        ToSetting,
        /// <summary>
        /// 活动弹窗网页点击
        /// </summary>
        [OperateEvent("活动弹窗网页点击", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        PopupWebClick,
        /// <summary>
        /// 导出联系人结果
        /// </summary>
        [OperateEvent("导出联系人结果", currentModule = "Contact", BaseType = BaseCmd.Contact)]
        ExportContactResult,
        /// <summary>
        /// 窗口还原
        /// </summary>
        [OperateEvent("窗口还原", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        WinRestore,
        /// <summary>
        /// 窗口最大化
        /// </summary>
        [OperateEvent("窗口最大化", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        WinMaximize,
        /// <summary>
        /// 切换到相册
        /// </summary>
        [OperateEvent("切换到相册", currentModule = "Gallery", BaseType = BaseCmd.Gallery)]
        SwitchToAlbulm,
        /// <summary>
        /// 已完成列表全选
        /// </summary>
        [OperateEvent("已完成列表全选", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        CheckAll_MessageProcess,
        /// <summary>
        /// 清空已完成记录
        /// </summary>
        [OperateEvent("清空已完成记录", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        Operate_RemoveAll,
        /// <summary>
        /// 取消下载
        /// </summary>
        [OperateEvent("取消下载", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadCancel,
        /// <summary>
        /// 单个下载完成
        /// </summary>
        [OperateEvent("单个下载完成", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        PCStatistics_EverytimeDownloadComplete,
        /// <summary>
        /// 单个上传完成
        /// </summary>
        [OperateEvent("单个上传完成", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        PCStatistics_EverytimeUploadComplete,
        /// <summary>
        /// 上传完成
        /// </summary>
        [OperateEvent("上传完成", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        PCStatistics_UploadComplete,
        /// <summary>
        /// 重建数据库
        /// </summary>
        [OperateEvent("重建数据库", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        RestartDatabase,
        /// <summary>
        /// 托盘打开设置
        /// </summary>
        [OperateEvent("托盘打开设置", currentModule = "Home", BaseType = BaseCmd.Setting)]
        ClientSetting,
        /// <summary>
        /// 托盘打开关于
        /// </summary>
        [OperateEvent("托盘打开关于", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        AboutProduct,
        /// <summary>
        /// 托盘问题反馈
        /// </summary>
        [OperateEvent("托盘问题反馈", currentModule = "Home", BaseType = BaseCmd.FeedBack)]
        ProblemFeedback,
        /// <summary>
        /// 托盘检查更新
        /// </summary>
        [OperateEvent("托盘检查更新", currentModule = "Home", BaseType = BaseCmd.UpgradeInstall)]
        CheckForClientUpdates,
        /// <summary>
        /// 点击关于
        /// </summary>
        [OperateEvent("点击关于", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        CLICK_ABOUT,
        /// <summary>
        /// 点击问题反馈
        /// </summary>
        [OperateEvent("点击问题反馈", currentModule = "Home", BaseType = BaseCmd.FeedBack)]
        CLICK_FEEDBACK,
        /// <summary>
        /// 点击检查更新
        /// </summary>
        [OperateEvent("点击检查更新", currentModule = "Home", BaseType = BaseCmd.UpgradeInstall)]
        CHECK_FOR_UPDATE,
        /// <summary>
        /// 登录异常
        /// </summary>
        [OperateEvent("登录异常", currentModule = "Login", BaseType = BaseCmd.PCOperate)]
        LoginOperation_CatchedError,
        /// <summary>
        /// 云盘文件夹设置页关闭
        /// </summary>
        [OperateEvent("云盘文件夹设置页关闭", currentModule = "Setting", BaseType = BaseCmd.Collection)]
        SYNCDISK_SETPARAMETERS_QUITCLICK,
        /// <summary>
        /// 云盘文件夹设置页立即同步
        /// </summary>
        [OperateEvent("云盘文件夹设置页立即同步", currentModule = "Setting", BaseType = BaseCmd.Collection)]
        SYNCDISK_SETPARAMETERS_IMMSYNCCLICK,
        /// <summary>
        /// 云盘文件夹引导页关闭
        /// </summary>
        [OperateEvent("云盘文件夹引导页关闭", currentModule = "Home", BaseType = BaseCmd.Lead)]
        SYNC_HUAWEICLOUDSTEP_QUITCLICK,
        /// <summary>
        /// 云盘文件夹引导页立即同步
        /// </summary>
        [OperateEvent("云盘文件夹引导页立即同步", currentModule = "Home", BaseType = BaseCmd.Lead)]
        SYNC_HUAWEICLOUDSTEP_IMMSYNCCLICK,
        #endregion
    }


    /// <summary>
    /// 文件传输事件
    /// </summary>
    public enum OperateFileTranslateEventType
    {

        /// <summary>
        /// Explicit values 0 to 3 pin the four generic transfer outcomes. The gallery failures
        /// below take no value and continue from 3, so Gallery_UploadFileFail is 4 and
        /// Gallery_ThumbnailLoadedFail is 8. Download completion is tagged with module
        /// DownloadingList and category DownloadManagement, the same pair that
        /// OperateBisicEventType uses for PCStatistics_EverytimeDownloadComplete, though the label
        /// differs.
        /// </summary>
        [OperateEvent("下载完成", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_finish = 0,

        /// <summary>
        /// Upload completion is 1. Its label 上传完成, module UploadManagement and category
        /// UploadManagement match OperateBisicEventType.PCStatistics_UploadComplete exactly, so
        /// code that reads only the attribute cannot tell the two apart. Only the enum type and
        /// value distinguish them.
        /// </summary>
        [OperateEvent("上传完成", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_finish = 1,

        /// <summary>
        /// Download failure is 2. It shares module DownloadingList and category DownloadManagement
        /// with the completion entry above, so within this enum only the label and value separate a
        /// finished download from a failed one.
        /// </summary>
        [OperateEvent("下载失败", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_Fail = 2,

        /// <summary>
        /// Upload failure is 3, the last explicit value. A new member placed directly after it
        /// without a value would become 4 and push every gallery failure up by one, changing the
        /// numbers those events are reported with. New entries therefore need explicit numbers or
        /// must go at the end.
        /// </summary>
        [OperateEvent("上传失败", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_Fail = 3,

        #region 图库
        /// <summary>
        /// 图库上传失败
        /// </summary>
        [OperateEvent("图库上传失败", currentModule = "Gallery", BaseType = BaseCmd.Gallery)]
        Gallery_UploadFileFail,
        /// <summary>
        /// 图库下载失败
        /// </summary>
        [OperateEvent("图库下载失败", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        Gallery_DownloadFileFail,
        /// <summary>
        /// 元数据同步上行失败
        /// </summary>
        [OperateEvent("元数据同步上行失败", currentModule = "Gallery", BaseType = BaseCmd.Gallery)]
        Gallery_DataUpFail,
        /// <summary>
        /// 元数据同步下行失败
        /// </summary>
        [OperateEvent("元数据同步下行失败", currentModule = "Gallery", BaseType = BaseCmd.Gallery)]
        Gallery_DataDownFail,
        /// <summary>
        /// 缩略图加载失败
        /// </summary>
        [OperateEvent("缩略图加载失败", currentModule = "Gallery", BaseType = BaseCmd.Other)]
        Gallery_ThumbnailLoadedFail,
        #endregion

    }
    
    /// <summary>
    /// 管家上报事件
    /// </summary>
    public enum OperateSpecialEventType
    {

        #region 退出

        /// <summary>
        /// 注销账户
        /// </summary>
        [OperateEvent("客户端注销", currentModule = "Home", ResidenceBegin = OperateBisicEventType.PCOperateLogin, BaseType = BaseCmd.PCOperate)]
        PCOperateLogout,

        /// <summary>
        /// 客户端退出
        /// </summary>
        [OperateEvent("客户端退出", currentModule = "Home", ResidenceBegin = OperateBisicEventType.PCOperateLogin, BaseType = BaseCmd.PCOperate)]
        PCOperateExit,

        /// <summary>
        /// 客户端最小化
        /// </summary>
        [OperateEvent("客户端最小化", currentModule = "Home", ResidenceBegin = OperateBisicEventType.PCOperateRestore, BaseType = BaseCmd.PCOperate)]
        PCOperateMinimize,

        #endregion
        #region 设置
        /// <summary>
        /// 开机自启设置
        /// </summary>
        [OperateEvent("开机自启设置", currentModule = "Setting_Common", BaseType = BaseCmd.Setting)]
        Setting_PowerBoot,
        /// <summary>
        /// 自动检查更新设置
        /// </summary>
        [OperateEvent("自动检查更新设置", currentModule = "Setting_Common", BaseType = BaseCmd.Setting)]
        Setting_AutoCheckForUpdates,
        /// <summary>
        /// 同时上传任务数修改
        /// </summary>
        [OperateEvent("同时上传任务数修改", currentModule = "Setting_Network", BaseType = BaseCmd.Setting)]
        Setting_ModifyUploadTasksCount,
        /// <summary>
        /// 同时下载任务数修改
        /// </summary>
        [OperateEvent("同时下载任务数修改", currentModule = "Setting_Network", BaseType = BaseCmd.Setting)]
        Setting_ModifyDownloadTasksCount,
        /// <summary>
        /// 修改缓存路径
        /// </summary>
        [OperateEvent("修改缓存路径", currentModule = "Setting_Others", BaseType = BaseCmd.Setting)]
        Setting_ModifyCachePath,
        /// <summary>
        /// 修改文件存储路径
        /// </summary>
        [OperateEvent("修改文件存储路径", currentModule = "Setting_Others", BaseType = BaseCmd.Setting)]
        Setting_ModifyFileStorePath,
        /// <summary>
        /// 退出时删除本地缓存
        /// </summary>
        [OperateEvent("退出时删除本地缓存", currentModule = "Setting_Common", BaseType = BaseCmd.Setting)]
        Setting_IsDelCacheFile,
        #endregion

        #region 图库
        /// <summary>
        /// 批量选择
        /// </summary>
        [OperateEvent("批量选择", BaseType = BaseCmd.GalleryOther)]
        Gallery_BatchSelection,
        #endregion

        #region 云盘文件夹

        /// <summary>
        /// 开启/关闭华为云盘
        /// </summary>
        [OperateEvent("开启/关闭华为云盘", currentModule = "Setting_GalvorioDrive", BaseType = BaseCmd.Setting)]
        Setting_EnableOrDisableCollection,
        /// <summary>
        /// 取消桌面/文档同步
        /// </summary>
        [OperateEvent("取消桌面/文档同步",currentModule = "Setting_GalvorioDrive",BaseType = BaseCmd.Setting)]
        Setting_CancelDesktopOrMyDocumentsSync_Message,
        /// <summary>
        /// 关闭云盘文件夹弹框
        /// </summary>
        [OperateEvent("关闭云盘文件夹弹框", BaseType = BaseCmd.Setting)]
        Setting_DisableCollection_Message,
        #endregion

        #region 其他事件

        /// <summary>
        /// 退出客户端
        /// </summary>
        [OperateEvent("退出客户端", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ExitClient,
        /// <summary>
        /// 最小化主窗口
        /// </summary>
        [OperateEvent("最小化主窗口", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        Minimise,
        /// <summary>
        /// 注销帐号
        /// </summary>
        [OperateEvent("注销帐号", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        LogoutCloudLog,
        /// <summary>
        /// 关闭客户端
        /// </summary>
        [OperateEvent("关闭客户端", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        CloseCloudLog,
        /// <summary>
        /// 删除本地缓存
        /// </summary>
        [OperateEvent("删除本地缓存", currentModule = "Home", BaseType = BaseCmd.Setting)]
        DeleteLocalCacheLog,
        /// <summary>
        /// 头像菜单退出程序
        /// </summary>
        [OperateEvent("头像菜单退出程序", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ClickButton,
        /// <summary>
        /// 头像菜单退出登录
        /// </summary>
        [OperateEvent("头像菜单退出登录", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ClickLogout,
        /// <summary>
        /// 托盘登录或退出登录
        /// </summary>
        [OperateEvent("托盘登录或退出登录", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ClientLoginoutAct,
        /// <summary>
        /// 托盘退出
        /// </summary>
        [OperateEvent("托盘退出", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        ClientExitAct,
        /// <summary>
        /// 关闭登录窗口
        /// </summary>
        [OperateEvent("关闭登录窗口", currentModule = "Login", BaseType = BaseCmd.PCOperate)]
        CloseBySelf,
        /// <summary>
        /// 协议页退出软件
        /// </summary>
        [OperateEvent("协议页退出软件", currentModule = "Login", BaseType = BaseCmd.PCOperate)]
        ExitSoftwareFromProtocolPage,
        /// <summary>
        /// 退出软件
        /// </summary>
        [OperateEvent("退出软件", currentModule = "Login", BaseType = BaseCmd.PCOperate)]
        ExitSoftware,
        /// <summary>
        /// 重建数据库
        /// </summary>
        [OperateEvent("重建数据库", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        RestartDatabase,
        #endregion
    }

}
