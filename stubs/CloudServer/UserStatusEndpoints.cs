// The user status side: silent (inactive) users and their activation, and the drive's data migration,
// during which the drive refuses its requests with DATA_MIGRATING. The notices themselves come with
// the client properties (ClientProperties["NoticeOMConfig"] and ["NoticeLanguage"]).
using System.Collections.Generic;
using System.Net;

namespace CloudStub
{
    public partial class CloudServer
    {
        private readonly object userStatusLock = new object();
        private readonly Dictionary<string, string> userStatuses = new Dictionary<string, string>();

        /// <summary>
        /// While true, every drive request but the version query (about) is refused with DATA_MIGRATING,
        /// and about reports the data not yet in version V2.0.
        /// </summary>
        public bool DataMigrating { get; set; }

        /// <summary>
        /// A user's status: "N" (normal) unless set, "I" or "W" for a silent user, "A" once activated.
        /// </summary>
        public string UserStatusOf(string userId)
        {
            lock (userStatusLock)
            {
                string status;
                return userStatuses.TryGetValue(userId, out status) ? status : "N";
            }
        }

        public void SetUserStatus(string userId, string status)
        {
            lock (userStatusLock)
            {
                userStatuses[userId] = status;
            }
        }

        private bool HandleUserStatus(HttpListenerContext context, string path, byte[] body)
        {
            if (DataMigrating && path.StartsWith("/drive/v1/") && path != "/drive/v1/about")
            {
                Reply(context, 403, new { error = new { errorDetail = new[] { new { reason = "DATA_MIGRATING" } } } });
                return true;
            }
            if (path != "/HiCloudUserFoundationService/PC/changeUserStatus")
            {
                return false;
            }
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return true;
            }
            // operType 1 activates a silent user; any other user keeps the status it has.
            if ((int?)ReadJson(body)["operType"] != 1)
            {
                Reply(context, 200, new { result = 1, info = "unknown operType" });
                return true;
            }
            lock (userStatusLock)
            {
                string oldStatus = UserStatusOf(account.UserId);
                string newStatus = oldStatus == "I" || oldStatus == "W" ? "A" : oldStatus;
                userStatuses[account.UserId] = newStatus;
                Reply(context, 200, new { result = 0, OldUserStatus = oldStatus, NewUserStatus = newStatus });
            }
            return true;
        }
    }
}
