/*
 * Keeps the access token fresh and tracks the health of the network and the token for code that
 * sends requests. ATCheckAndUpdate exchanges the RT through RTChangeAT when the token is near or
 * past expiry, then records the new expiry. CheckNet records transitions from offline to online.
 * CheckAllowHttpRequest combines both checks, and QuerySpaceAsync uses it and a token check before
 * asking for user space on a pool thread. ATLost, IsOffLine and atExpireTime are static and shared
 * by all callers.
 */
using System;
using System.Threading.Tasks;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 需要定时检查的数据：AT 有效期（到期前用 RT 换新）、网络状态、用户空间
    /// </summary>
    public static class DataTimingCheck
    {
        /// <summary>
        /// AT 到期前多少秒就换新
        /// </summary>
        private const int AheadSeconds = 300;

        /// <summary>
        /// Token checks run one at a time. A caller that enters after a successful refresh compares
        /// its time against the new expiry instead of refreshing again, unless it passed
        /// DateTime.MaxValue.
        /// </summary>
        private static readonly object atLocker = new object();

        /// <summary>
        /// 当前 AT 的到期时间；未知（刚登录）时为 MinValue，即视为已到期
        /// </summary>
        private static DateTime atExpireTime = DateTime.MinValue;

        /// <summary>
        /// 网络由离线恢复为在线
        /// </summary>
        public static event Action OnLine;

        /// <summary>
        /// RT 已被服务器拒绝，换不到 AT，需要重新登录
        /// </summary>
        public static bool ATLost { get; private set; }

        /// <summary>
        /// 最近一次网络检查的结果为离线
        /// </summary>
        public static bool IsOffLine { get; private set; }

        /// <summary>
        /// 检查网络，由离线变为在线时触发 OnLine。返回是否在线
        /// </summary>
        public static bool CheckNet()
        {
            bool online = CheckNetHelper.Instance.OnlineStatus;
            // The previous flag is read before it is overwritten, so only a change raises OnLine.
            // IsOffLine starts false, so the first check after start-up never raises it.
            bool wasOffLine = IsOffLine;
            IsOffLine = !online;
            if (online && wasOffLine)
            {
                OnLine?.Invoke();
            }
            return online;
        }

        /// <summary>
        /// 是否可以发接口请求：在线且 AT 没有丢失
        /// </summary>
        public static bool CheckAllowHttpRequest()
        {
            // ATLost is tested first and short-circuits. While the token is lost, CheckNet is not
            // called and IsOffLine is not updated.
            return !ATLost && CheckNet();
        }

        /// <summary>
        /// time 距 AT 到期不足 5 分钟（或已过期）时用 RT 换新 AT；传 DateTime.MaxValue 则一定换新。
        /// 返回 AT 是否可用；RT 被服务器拒绝时置 ATLost
        /// </summary>
        public static bool ATCheckAndUpdate(DateTime time)
        {
            lock (atLocker)
            {
                // Example: with expiry at 10:00:00, a check at 09:54:00 gives 360 > 300 and keeps
                // the token, while one at 09:56:00 gives 240 and refreshes. MinValue or a MaxValue
                // argument makes the difference negative, so a refresh always happens.
                if ((atExpireTime - time).TotalSeconds > AheadSeconds)
                {
                    return true;
                }
                int statusCode;
                // An empty RT makes GetAT return null with status -1 and no request.
                ResultAT result = RTChangeAT.GetAT(ShareData.UserInfo.RT, out statusCode);
                if (result == null)
                {
                    // 没有应答（网络不通）时保留 AT 等下次检查；服务器拒绝说明 RT 已失效
                    if (string.IsNullOrEmpty(ShareData.UserInfo.RT) || (statusCode >= 400 && statusCode < 500))
                    {
                        // Status 401 or 404 sets the flag. Status -1 (no answer) or 500 leaves it
                        // unset, so a later check retries.
                        ATLost = true;
                    }
                    LogHelper.WriteTraceLog("[DataTimingCheck] refresh AT failed, status:" + statusCode);
                    return false;
                }
                ShareData.UserInfo.AT = result.token;
                // expiresIn is taken as seconds from now. With 3600 the next refresh comes 55
                // minutes later.
                atExpireTime = DateTime.Now.AddSeconds(result.expiresIn);
                ATLost = false;
                return true;
            }
        }

        /// <summary>
        /// 查询用户空间。updateSpace：更新 ShareData.AllSpace/UsedSpace；updateServerSpace：更新
        /// ShareData.UserSpaceFromServer。返回是否查到
        /// </summary>
        public static Task<bool> QuerySpaceAsync(bool updateSpace, bool updateServerSpace)
        {
            return Task.Run(() =>
            {
                // Runs on the pool thread. Any failed check or a missing answer returns false and
                // leaves ShareData unchanged.
                if (!CheckAllowHttpRequest() || !ATCheckAndUpdate(DateTime.Now))
                {
                    return false;
                }
                UserSpaceInfo space = PCInterfaceFactory.Instance.HttpRequest<UserSpaceInfo>(PortalInferfaceType.QueryUserSpace);
                if (space == null)
                {
                    return false;
                }
                if (updateSpace)
                {
                    ShareData.AllSpace = space.allStorage;
                    ShareData.UsedSpace = space.usedSpace;
                }
                if (updateServerSpace)
                {
                    ShareData.UserSpaceFromServer = space;
                }
                return true;
            });
        }
    }
}
