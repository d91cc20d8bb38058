using SyreBex.Common.Enum;
using SyreBex.Model.OM;
using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// 客户端属性，由服务端 pcclient/getproperties 下发，JSON 字段名与属性名一致。
    /// The initializers are the values used until the server has answered.
    /// </summary>
    public class PcclientPropertiesModel
    {
        /// <summary>
        /// 请求失败后的重试次数
        /// </summary>
        public int RetryCount { get; set; } = 3;

        /// <summary>
        /// 一次拖入上传的最大文件数
        /// </summary>
        public int UploadMaxCount { get; set; } = 1000;

        /// <summary>
        /// 上传所需的最小剩余云空间，单位 Byte
        /// </summary>
        public long UploadMinSpace { get; set; } = 10485760;

        /// <summary>
        /// 运行客户端所需的系统盘最小剩余空间，单位 MB
        /// </summary>
        public int SystemDiskRunSpace { get; set; } = 100;

        /// <summary>
        /// 通知弹框自动消失的秒数
        /// </summary>
        public int DelayDisappearSec { get; set; } = 5;

        public string G_HMAC_MK1_KEY { get; set; } = string.Empty;

        public string G_HMAC_MK2_KEY { get; set; } = string.Empty;

        /// <summary>
        /// 发给同步程序的公钥
        /// </summary>
        public string RSAPublicKey { get; set; } = string.Empty;

        /// <summary>
        /// 权益活动开关，1 为打开
        /// </summary>
        public int EquityActivitiesSwitch { get; set; }

        /// <summary>
        /// 为 1 时权益活动只在本品牌设备上显示
        /// </summary>
        public int PCADGalvorioDeviceSwitch { get; set; }

        public string EquityActivitiesBeginTime { get; set; } = string.Empty;

        public string EquityActivitiesEndTime { get; set; } = string.Empty;

        /// <summary>
        /// 检查联网的地址
        /// </summary>
        public string CheckNetUrl { get; set; } = string.Empty;

        /// <summary>
        /// 日志上报间隔，单位秒
        /// </summary>
        public int PushLogWaitTime { get; set; } = 60;

        /// <summary>
        /// 一次上报的日志条数
        /// </summary>
        public int PushLogSize { get; set; } = 100;

        /// <summary>
        /// 日志上报的最长等待，单位秒
        /// </summary>
        public int PushLogMaxWaitTime { get; set; } = 300;

        public int ChangesNotifyTimeDifference { get; set; } = 5;

        public string PingURLs { get; set; } = string.Empty;

        public int RecentDataListLimit { get; set; } = 100;

        /// <summary>
        /// 同步盘允许的最大目录层级
        /// </summary>
        public int MaxPathDepth { get; set; } = 32;

        /// <summary>
        /// 相册同步失败后的重试间隔，单位秒
        /// </summary>
        public int SyncRetryTime { get; set; } = 60;

        /// <summary>
        /// 相册同步被限流后的等待，单位天
        /// </summary>
        public int LimitTime { get; set; } = 1;

        public string FeedBackLogServerAppid { get; set; } = string.Empty;

        /// <summary>
        /// 最近删除的相对路径；调用方只取最后一段
        /// </summary>
        public string deletedV1RelativePath { get; set; } = "/v1/recycle";

        public string deletedV2RelativePath { get; set; } = "/v2/recycle";

        /// <summary>
        /// 通知文字表，键为通知配置中的 content/title；未下发时为 null
        /// </summary>
        public Dictionary<string, string> NoticeLanguage { get; set; }

        /// <summary>
        /// 通知的运营配置；未下发时为 null
        /// </summary>
        public NoticeOMConfig NoticeOMConfig { get; set; }

        /// <summary>
        /// Portal page paths handed out by the server, keyed by the PageType name.
        /// </summary>
        public Dictionary<string, string> PortalPaths { get; set; }

        /// <summary>
        /// Path of a portal page, to be appended to the portal address. A path the server handed
        /// out wins; otherwise the page name in lower case, e.g. PurchaseSpace gives
        /// "/purchasespace". The recycle view is part of the collection page (callers append
        /// the recycle part), so Collection_Recycle gives the Collection path.
        /// </summary>
        public string GetPortalPath(PageType pageType)
        {
            string page = (pageType == PageType.Collection_Recycle ? PageType.Collection : pageType).ToString();
            string path;
            if (PortalPaths != null && PortalPaths.TryGetValue(page, out path) && !string.IsNullOrEmpty(path))
            {
                return path;
            }
            return "/" + page.ToLowerInvariant();
        }
    }
}
