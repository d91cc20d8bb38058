/*
 * Holds the endpoint catalogue for the service classes. The const strings are relative paths,
 * query fragments, configuration keys and a fixed request body; the static string fields hold base
 * addresses looked up through ServerConfigHelper.GetServerAddress. A request URL is formed by
 * appending a path or query to one of those bases, as AgreementInterface does with AgreementUrl.
 * Paths containing {0}, {1} or {2} are templates whose placeholders must be filled with
 * string.Format before use. Because the base addresses are static fields, each is read once when
 * the class is first initialized and keeps that value unless it is reassigned.
 */
using SyreBex.Model;
using SyreBex.Utils;
using System;

namespace SyreBex.Service
{
    public static class InterfaceDescription
    {
        /// <summary>
        /// One space-separated string listing every scope URI, sent as a single value.
        /// </summary>
        public const string Scope = "https://www.galvorio.com/auth/account/base.profile https://www.galvorio.com/auth/account/devicelist https://www.galvorio.com/auth/drive https://www.galvorio.com/auth/cloudphoto";
        /// <summary>
        /// Also used as the application field of the Base64 Authorization header built by
        /// OMCloudConfigRequest.
        /// </summary>
        public const string PACKAGE_NAME = "com.galvorio.cloud.pc";
        public const string PortalLoginUrl = "/others/login.action";
        public const string APP_NAME = "CloudPC";
        public const string APPID = "YOUR_APP_ID";
        /// <summary>
        /// Begins with &amp;, so it can only be appended to a URL that already has a query string.
        /// </summary>
        public const string LoginCommonParameter = "&reqClientType=1&loginChannel=1000002";
        /// <summary>
        /// {0} is placed at the start of the page file name, before the _userAgreement suffix; the
        /// query already carries version=china and reqClientType=1.
        /// </summary>
        public const string UserAgreement = "/AMW/portal/agreements/userAgreement/{0}_userAgreement.html?version=china&reqClientType=1";
        /// <summary>
        /// Same shape as UserAgreement: {0} prefixes the file name and the same fixed query
        /// follows.
        /// </summary>
        public const string PrivacyStatement = "/AMW/portal/agreements/accPrivacyStatement/{0}_accPrivacyStatement.html?version=china&reqClientType=1";
        public const string CASUrl = "/CAS/portal/cloudIframeLogin.html";
        public const string CAS_ATUrl = "/CAS/mobile/atLogin.html";
        public const string GetResourceUrl = "/AccountServer/IUserInfoMng/getResource";
        public const string GalvorioDataMigrate = "/dataversiontwohelp";
        public const string PortalLogOutInterface = "/pcclient/logout";
        public const string PortalQueryTaskInterface = "/pcclient/querytask";
        public const string PortalRefreshTokenInterface = "/pcclient/refreshtoken";
        public const string PortalBIlogInterface = "/pcclient/pushlog";
        public const string PortalGetPropertiesInterface = "/pcclient/getproperties";
        public const string PortalGetUserSpaceInterface = "/pcclient/queryuserspace";
        public const string PortalExportContactsInterface = "/contact/exportContacts";
        public const string HelpUrl = "/help";
        public const string PortalGetATByAuthCode = "/pcclient/getAccessTokenByCode";
        public const string LoginUrl = "/pcLogin";
        public const string LoginEndUrl = "/pcHome";
        /// <summary>
        /// Same page as LoginEndUrl with the portalLogin=1 query flag already attached.
        /// </summary>
        public const string PortalLoginEndUrl = "/pcHome?portalLogin=1";
        public const string PcErrorPage = "/pcclient/pcErrorPage";
        public const string LearnMore = "/inactives";
        public const string BasicInterface = "/HiCloudUserFoundationService/PC";
        public const string BasicUserDeviceRegister = "/userDeviceRegister";
        public const string BasicUserDeviceUnRegister = "/userDeviceUnRegister";
        public const string BasicGetLastOperation = "/getLastOperationRecord";
        public const string BasicGetUserDevice = "/getUserDeviceInfo";
        public const string BasicGetUserRegister = "/getUserRegister";
        public const string BasicSysConfInit = "/sysConfInit";
        public const string BasicSysConfRefresh = "/sysConfRefresh";

        /// <summary>
        /// 跨端迁移，发起跨端迁移方
        /// </summary>
        public const string BasicPostDeviceSwitch = "/postDeviceSwitch";

        /// <summary>
        /// 记录最新登陆远端信息
        /// </summary>
        public const string BasicChangeUserStatus = "/changeUserStatus";
        /// <summary>
        /// CloudPhotoInterface, CloudPhoto4WebInterface and CloudPhotoRecycle are sibling paths
        /// under /JPJX, not nested routes.
        /// </summary>
        public const string CloudPhotoInterface = "/JPJX/CloudPhoto";
        public const string CloudPhoto4WebInterface = "/JPJX/CloudPhoto4Web";
        public const string CloudPhotoRecycle = "/JPJX/CloudPhotoRecycle";
        /// <summary>
        /// The cycle variant below differs from this path only by the extra /cycle segment.
        /// </summary>
        public const string CloudPhotoBriefing = "/JPJX/CloudPhoto/querymodifyinfos";

        // 绕开策略后调用入参为cycle的briefing方法
        public const string CloudPhotoCyCleBriefing = "/JPJX/CloudPhoto/cycle/querymodifyinfos";
        public const string CloudPhotoBaseInterface = "/JPJX/BaseAPI";
        /// <summary>
        /// A folder path rather than a service route, unlike most entries here.
        /// </summary>
        public const string AlbumLPath = "/Pictures/PC";
        /// <summary>
        /// Album identifiers, not URLs; they are compared or sent as values rather than appended to
        /// a base address.
        /// </summary>
        public const string AlbumDeleteId = "default-album-3";
        public const string AlbumIDTop = "default-album-300-";

        //会员权益-商品
        public const string BusinessUserInterface = "/cloudpay/user";

        //Update Interface
        public const string UpdateServerRequestBody = "{\"components\": [{\"componentID\": \"1\"}],\"rules\": {\"OS\": \"6.1\"}}";

        // 新增上报和获取ftp地址的URL
        public const string UpdateReportLog = "/hid_and_common/v2/UpdateReport.action";
        public const string UpdateUrl = "/hid_and_common/v2/CheckEx.action";
        public const string GetChangedCfgList = "/configserver/v1/hicloud/configs/changes";
        /// <summary>
        /// {0} takes the name of the configuration to fetch; GetChangedCfgList has no placeholder
        /// and lists changes instead.
        /// </summary>
        public const string GetLatestConfig = "/configserver/v1/hicloud/configs/{0}";

        /// <summary>
        /// Product and the configuration keys below are plain identifiers used as values, not
        /// paths.
        /// </summary>
        public const string Product = "hicloud";
        public const string PCUpgradeConfigKey = "HiCloudPCUpgradeConfig";
        public const string PCDownloadConfigKey = "HiCloudPCDownloadConfig";
        public const string StaticPageKey = "HiCloudStaticPage";
        public const string HiCloudPCServerKey = "HiCloudPCServerConfig";
        public const string HiCloudTrigger = "HiCloudTrigger";

        //CBS
        public const string CBSInterface = "/CloudBackup/ClientServlet";

        //PIMDS
        public const string PIMDSContact = "/Statistic/Contact";
        /// <summary>
        /// Each statistics path names one data category under /Statistic, while PIMDSRecyContact
        /// sits under /recyclebin instead.
        /// </summary>
        public const string PIMDSCalendar = "/Statistic/Calendar";
        public const string PIMDSWlan = "/Statistic/Wlan";
        public const string PIMDSNotepad = "/Statistic/Notepad";
        public const string PIMDSBrowser = "/Statistic/Browser";
        public const string PIMDSRecyContact = "/recyclebin/query";

        //GRS
        public const string getserverinfo = "/getServerInfo";

        //AMK
        public const string hmshioperqrt = "/common/hmshioperqrt";
        public const string hmshimaintqrt = "/common/hmshimaintqrt";

        //HMSHIUBARPT
        public const string hmshiubaqrt = "/collector/v1/event";

        //Drive
        public const string postuploadstart = "/drive/v1/objects/uploadStart?fields=*";
        /// <summary>
        /// Ends with ?, so query parameters can be appended directly after the filled-in {0}.
        /// </summary>
        public const string getobsaddress = "/drive/v1/objects/{0}/obsAddress?";
        /// <summary>
        /// createdictionary and getfileslist share the same path, so the two names cannot be told
        /// apart by URL alone.
        /// </summary>
        public const string createdictionary = "/drive/v1/files";
        public const string getfileslist = "/drive/v1/files";
        public const string urladdnull = "";
        public const string getfiledownloadinfo = "/drive/v1/files/{0}/downloadAddress";
        public const string getslicedownloadinfo = "/drive/v1/objects/{0}/obsAddress";
        /// <summary>
        /// The temporary key encryption type EC_256 is fixed in the query, so a different type
        /// needs a different constant.
        /// </summary>
        public const string getsyncuserkey = "/common/v1/keys/publicKey?tempKeyEncType=EC_256";
        public const string getkeylist = "/common/v1/keys";
        /// <summary>
        /// The fields list in the query names the file attributes wanted in the completion reply;
        /// more parameters must be joined with &amp;.
        /// </summary>
        public const string driveuploadcomplete = "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion";
        public const string objectuploadcomplete = "/drive/v1/objects/{0}/uploadComplete";
        /// <summary>
        /// Already carries fields=*, like the upload-start path, so any further parameter must
        /// start with &amp;.
        /// </summary>
        public const string getdatamigratingversion = "/drive/v1/about?fields=*";
        /// <summary>
        /// count=1 fixes each call to a single generated id.
        /// </summary>
        public const string generatefileids = "/drive/v1/files/generateIds?count=1";
        /// <summary>
        /// Same /v1/keys route as getkeylist, but prefixed with a service path, so it pairs with a
        /// base address that has no such prefix.
        /// </summary>
        public const string getkeylistbasic = "/HiCloudUserInformationService/v1/keys";
        /// <summary>
        /// Three placeholders filled in path order: {0} the file, {1} the asset, {2} the revision.
        /// </summary>
        public const string updateassetefek = "/drive/v1/files/{0}/assets/{1}/revisions/{2}";

        //Portal
        public const string portalpullup = "/pcclient/updatePullupStatus";
        public const string portalgetfileids = "/pcclient/queryDownloadTask";

        //CloudPhoto2.0
        public const string galleryabout = "/cloudPhoto/v1/about";
        /// <summary>
        /// Both media paths take a media id in {0}; the thumbnail variant adds thumbnailInfo=true
        /// and asks only for attachments.
        /// </summary>
        public const string cloudphotomediametadata = "/cloudPhoto/v1/media/{0}?fields=attachments,status";
        public const string cloudphotomediametadatathumbnail = "/cloudPhoto/v1/media/{0}?thumbnailInfo=true&fields=attachments";
        // 批量缩略图元数据
        public const string cloudphotometadatabatch = "/cloudPhoto/v1/media/{0}?" +
                                                      "fields=attachments,smallThumbnailDownloadLink,thumbnailDownloadLink" +
                                                      "&thumbnailInfo=true";
        // 批量缩略图元数据
        public const string cloudphotolcdmetadatabatch = "/cloudPhoto/v1/media/{0}?" +
                                                      "fields=attachments,thumbnailDownloadLink" +
                                                      "&thumbnailInfo=true";
        // 批量请求文件 1期为上传服务提供
        public const string cloudphotobatch = "/cloudPhoto/v1/batch";

        // 文件播放下载地址
        public const string cloudphotomediaplayer = "/cloudPhoto/v1/media/{0}?fields=signedDownloadLink";

        // 播放下载请求文件元数据地址
        public const string cloudphotomediadownloaddata = "/cloudPhoto/v1/media/{0}?fields=id,fileName,albumId,size";

        // 批量请求文件 2期为文件下载播放采用
        public const string cloudphotoassetupdate = "/cloudPhoto/v1/media/{0}/assets/{1}/revisions/{2}";

        /// 绕开策略后 上传调用的接口 ///
        // 获取相册信息接口
        public const string AboutInterface = "/cloudPhoto/v1/about";

        // 获取监控起始点cursor
        public const string CursorInterface = "/cloudPhoto/v1/changes/getStartCursor";

        // 增量监控
        public const string ChangeListInterface = "/cloudPhoto/v1/changes";

        // 相册相关操作接口
        public const string AlbumInterface = "/cloudPhoto/v1/albums";

        // 云端媒体文件锁定接口
        public const string LockInterface = "/cloudPhoto/v1/lock";

        // 媒体文件相关操作接口
        public const string FileInterface = "/cloudPhoto/v1/media";

        // 媒体文件相关批量操作接口
        public const string BatchInterface = "/cloudPhoto/v1/batch";

        // 订阅通道
        public const string Subscribe = "/cloudPhoto/v1/changes/subscribe";

        // 取消订阅
        public const string CannelSubscribe = "/cloudPhoto/v1/channels/stop";

        // 回调通道，实现数据增量更新，数据在本地证书加密后发送
        public const string ChangesNotify = "/cloudPhoto/v1/changes/notify";

        // 查询用户空间
        public const string QuotaInfoSev = "/user/v1/getQuotaInfo?attrs=quota.summary&attrs=quota.details";

        // 查询drive使用空间
        public const string QuotaInfoDrive = "/user/v1/quota/drive";

        // drive云同步关闭通道
        public const string SyncChannelStop = "/drive/v1/channels/stop";

        // 查询cloudPhoto使用空间
        public const string QuotaInfoCloudPhoto = "/rest.php";

        // 分片上传-获取公有云上传地址
        public const string GetUploadSliceInfo = "/cloudPhoto/v1/media";
        // 分片上传-公有云上传
        public const string GetUploadSliceUrl = "/cloudPhoto/v1/media/{0}/assets/{1}/revisions/{2}";
        // 分片上传-公有云上传
        public const string GetUpdateContentSliceUrl = "/cloudPhoto/v1/media/{0}/assets/{1}/revisions?xhwattachmentUsage=content";
        // 分片上传-公有云上传
        public const string GetUpdateThumbnailSliceUrl = "/cloudPhoto/v1/media/{0}/assets/{1}/revisions?xhwattachmentUsage=thumbnail";
        //客户端上传完成处理上传处理元数据
        public const string MediaUpdateUrl = "/cloudPhoto/v1/media/{0}";
        /// <summary>
        /// Like the revision templates above but without a revision id: only the media id {0} and
        /// asset id {1} are filled.
        /// </summary>
        public const string AssetsRevisionsCreate = "/cloudPhoto/v1/media/{0}/assets/{1}/revisions";

        //瞻云GW
        public static String GRSUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GRSSERVER);

        /// <summary>
        /// The backup addresses sit beside GRSUrl; each is resolved separately, so one failing
        /// lookup does not change the others.
        /// </summary>
        public static String GRSBakUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GRSBAKSERVER);

        public static String GRSBakUrl1 = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GRSBAKSERVER1);

        /// <summary>
        /// Each base below is combined with the relative paths above to form full request URLs.
        /// </summary>
        public static String CASBaseUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CASBASE);
        public static String ASBaseUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.ASBASE);
        /// <summary>
        /// PortalUrl and PortalServerUrl both look up PORTALBASE; PortalServerUrl passes true as a
        /// second argument, so the two may differ.
        /// </summary>
        public static String PortalUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.PORTALBASE);
        public static String BasicUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.BASICBASE);
        public static String NspUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.NSPBASE);
        public static String CloudPhotoUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CLOUDPHOTOBASE);
        public static String BusinessUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.BUSINESSBASE);
        public static String FeedBackAnnexUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.FEEDBACKANNEXBASE);
        public static String FeedBackWithAnnexUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.FEEDBACKWITHANNEXBASE);

        public static String FeedBackLogUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.FEEDBACKLOGBASE);

        /// <summary>
        /// AgreementInterface appends its ?nsp_svc= query straight onto this value, so it must
        /// already hold the whole endpoint path.
        /// </summary>
        public static String AgreementUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.AGREEMENTBASE);

        public static String GWUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GWBASE);

        public static String GOpenUserUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.GOPENUSERBASE);

        /// <summary>
        /// 会员连接
        /// </summary>
        public static String GalvorioClubUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.HUAWEICLUB);
        /// <summary>
        /// 商城连接
        /// </summary>
        public static String ConsumerUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CONSUMER);

        //GRS
        public static string CBSUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CBS);
        public static string PIMDSUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.PIMDS);

        /// <summary>
        /// These three are fixed relative paths like the constants above, but they are declared as
        /// static fields, so they can be reassigned at run time.
        /// </summary>
        public static string FeedBackLogGetServerDomain = "/v2/getServerDomain";
        public static string FeedBackLogGetUploadInfo = "/v2/getUploadInfo";
        public static string FeedBackLogUploadSuccessInfo = "/v2/notifyUploadSucc";

        //SysConfInit
        public static string ConfigBasicUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CONFIGBASIC);

        //AMK Server Id TEST
        public static string OperqrtServerIdUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.OPERQRTSERVERID);

        //家庭账号
        public static string FamilyShareUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.FAMILYSHARESERVER);

        //家庭账号测试目录地址
        public static string TestHmshioperqrtUrl = "";

        //消费者商户的云服务
        public static string ConsumerBusinessUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CONSUMERSERVERID);
        /// <summary>
        /// 同步空间的URL
        /// </summary>
        public static string SyncServerUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.SYNCSERVERBASE);

        public static string PortalServerUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.PORTALBASE, true);

        /// <summary>
        /// Like PortalServerUrl and HelpAndServiceUrl, this lookup passes true as the second
        /// GetServerAddress argument, unlike the other lookups.
        /// </summary>
        public static string CloudPhotoV2Url = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.CLOUDPHOTOV2, true);

        public static string UserInformationserviceUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.USERINFORMATIONSERVICE);

        /// <summary>
        /// 容器化迁移服务
        /// </summary>
        public static string HelpAndServiceUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.HELPANDSERVICEBASE, true);
        /// <summary>
        /// A const page path whose query already includes appId and enterurl, so extra parameters
        /// must be joined with &amp;.
        /// </summary>
        public const string HelpAndService = "/index.html?appId=2011&enterurl=hwykj_app";

        /// <summary>
        /// UBA直报
        /// </summary>
        public static string UBAUrl = ServerConfigHelper.GetServerAddress(ServiceAddressEnum.UBA);
    }
}
