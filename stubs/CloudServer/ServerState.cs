using System;
using System.Collections.Generic;
using System.Linq;

namespace CloudStub
{
    /// <summary>
    /// Everything the server knows, in memory. All members are safe to call from the request threads
    /// and from the tests that inspect or prepare the state.
    /// </summary>
    public class ServerState
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly List<LogBatch> logBatches = new List<LogBatch>();
        private readonly List<string> requests = new List<string>();

        /// <summary>
        /// How long an issued access token stays valid.
        /// </summary>
        public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);

        /// <summary>
        /// Agreement type to its latest version; a user whose signed version is older must sign again.
        /// </summary>
        public Dictionary<int, int> AgreementVersions { get; } = new Dictionary<int, int> { { 125, 1 }, { 10000, 1 }, { 10013, 1 } };

        /// <summary>
        /// OM config key to its JSON value, served by /configserver/v1/hicloud/configs/{key}.
        /// </summary>
        public Dictionary<string, string> OmConfigs { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The properties /pcclient/getproperties hands to clients; CheckNetUrl, set when the server
        /// starts, names its network probe.
        /// </summary>
        public Dictionary<string, object> ClientProperties { get; } = new Dictionary<string, object>
        {
            { "RetryCount", 3 }, { "PushLogWaitTime", 60 }, { "PushLogSize", 100 }, { "PushLogMaxWaitTime", 300 }
        };

        /// <summary>
        /// Sign-in stand-in: the code names the user; a new access and refresh token are issued.
        /// </summary>
        public Account SignIn(string code)
        {
            lock (sync)
            {
                Account account;
                if (!accounts.TryGetValue(code, out account))
                {
                    account = new Account { UserId = code };
                    accounts.Add(code, account);
                }
                account.RefreshToken = NewToken("rt");
                IssueAccessToken(account);
                return account;
            }
        }

        /// <summary>
        /// The account an unexpired access token belongs to, or null.
        /// </summary>
        public Account FindByAccessToken(string accessToken)
        {
            lock (sync)
            {
                return accounts.Values.FirstOrDefault(a => a.AccessToken == accessToken && a.AccessTokenExpires > DateTime.Now);
            }
        }

        /// <summary>
        /// Issues a new access token for a known refresh token (the old access token stops working),
        /// or returns null.
        /// </summary>
        public Account Refresh(string refreshToken)
        {
            lock (sync)
            {
                Account account = accounts.Values.FirstOrDefault(a => a.RefreshToken == refreshToken);
                if (account != null)
                {
                    IssueAccessToken(account);
                }
                return account;
            }
        }

        /// <summary>
        /// Makes the user's current access token expired.
        /// </summary>
        public void ExpireAccessToken(string userId)
        {
            lock (sync)
            {
                accounts[userId].AccessTokenExpires = DateTime.Now.AddSeconds(-1);
            }
        }

        /// <summary>
        /// Logout: the refresh token is revoked; the access token runs to its expiry.
        /// </summary>
        public void EndSession(string userId)
        {
            lock (sync)
            {
                accounts[userId].RefreshToken = null;
            }
        }

        /// <summary>
        /// Records the agreements a user accepted at their latest version; unknown types are refused.
        /// </summary>
        public bool Sign(Account account, IEnumerable<int> agreementTypes)
        {
            lock (sync)
            {
                List<int> types = agreementTypes.ToList();
                if (types.Any(t => !AgreementVersions.ContainsKey(t)))
                {
                    return false;
                }
                foreach (int type in types)
                {
                    account.SignedAgreements[type] = AgreementVersions[type];
                }
                return true;
            }
        }

        public void AddLogBatch(LogBatch batch)
        {
            lock (sync)
            {
                logBatches.Add(batch);
            }
        }

        /// <summary>
        /// The log uploads received so far, oldest first.
        /// </summary>
        public List<LogBatch> GetLogBatches()
        {
            lock (sync)
            {
                return logBatches.ToList();
            }
        }

        public void AddRequest(string request)
        {
            lock (sync)
            {
                requests.Add(request);
            }
        }

        /// <summary>
        /// Every request received so far as "METHOD path", oldest first.
        /// </summary>
        public List<string> GetRequests()
        {
            lock (sync)
            {
                return requests.ToList();
            }
        }

        private void IssueAccessToken(Account account)
        {
            account.AccessToken = NewToken("at");
            account.AccessTokenExpires = DateTime.Now.Add(AccessTokenLifetime);
        }

        private static string NewToken(string kind)
        {
            return kind + Guid.NewGuid().ToString("N");
        }
    }
}
