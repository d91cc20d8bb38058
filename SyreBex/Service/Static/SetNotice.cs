using System.Linq;
using System.Threading.Tasks;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.OM;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 通知：服务端下发的通知配置（客户端属性中的 NoticeOMConfig 与通知文字表 NoticeLanguage）按用户状态
    /// 选出适用的策略，放在 ShareData.NoticeConfig 中，由主窗口显示顶部横幅和通知弹框
    /// </summary>
    public static class SetNotice
    {
        /// <summary>
        /// 从服务端取通知配置，取到后刷新通知。The request runs on a pool thread; the task ends once the
        /// notices are refreshed. Without an answer the configuration held so far stays.
        /// </summary>
        public static Task GetPush()
        {
            return Task.Run(() =>
            {
                PcclientPropertiesModel properties = PCInterfaceFactory.Instance.HttpRequest<PcclientPropertiesModel>(PortalInferfaceType.GetProperties);
                if (properties == null)
                {
                    LogHelper.WriteErrorLog("Get Notice Config Failed");
                    return;
                }
                ShareData.PcclientProperties.NoticeOMConfig = properties.NoticeOMConfig;
                ShareData.PcclientProperties.NoticeLanguage = properties.NoticeLanguage;
                RefaceStatus();
            });
        }

        /// <summary>
        /// 按当前用户状态刷新通知。The first policy whose scenario lists ShareData.UserStatus becomes
        /// ShareData.NoticeConfig, triggered by the user status, and the main window shows its banner and
        /// its popup, each once until they are hidden. When no policy lists the status any more, the
        /// notices the user status showed are hidden.
        /// </summary>
        public static void RefaceStatus()
        {
            IApp app = AppManager.Instance.App;
            Policies policy = FindPolicy(ShareData.UserStatus);
            if (policy == null)
            {
                if (ShareData.TriggerType == NoticeTriggerType.ByUserStatus)
                {
                    ShareData.NoticeConfig = null;
                    if (app != null && (ShareData.HasShowTop || ShareData.HasShowNotice))
                    {
                        app.HideAllNotice(NoticeTriggerType.ByUserStatus);
                    }
                }
                return;
            }
            ShareData.NoticeConfig = policy;
            ShareData.TriggerType = NoticeTriggerType.ByUserStatus;
            if (app == null)
            {
                return;
            }
            if (!ShareData.HasShowTop)
            {
                app.ShowTopBanner();
            }
            if (!ShareData.HasShowNotice)
            {
                ShareData.HasShowNotice = app.ShowNotice();
            }
        }

        /// <summary>
        /// The first policy whose scenario user statuses contain this status, or null.
        /// </summary>
        private static Policies FindPolicy(string userStatus)
        {
            NoticeOMConfig config = ShareData.PcclientProperties.NoticeOMConfig;
            if (string.IsNullOrEmpty(userStatus) || config == null || config.PCConfig == null || config.PCConfig.policies == null)
            {
                return null;
            }
            return config.PCConfig.policies.FirstOrDefault(p => p.scenario != null && p.scenario.userStatus != null && p.scenario.userStatus.Contains(userStatus));
        }
    }
}
