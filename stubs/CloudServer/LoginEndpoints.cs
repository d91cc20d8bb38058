using System.Collections.Generic;
using System.Net;

namespace CloudStub
{
    /// <summary>
    /// The account side of sign-in: the user's profile and status, device registration and logout.
    /// </summary>
    public partial class CloudServer
    {
        private readonly object devicesLock = new object();
        private readonly Dictionary<string, HashSet<string>> devices = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// The devices registered to a user (empty when none).
        /// </summary>
        public List<string> RegisteredDevices(string userId)
        {
            lock (devicesLock)
            {
                HashSet<string> set;
                return devices.TryGetValue(userId, out set) ? new List<string>(set) : new List<string>();
            }
        }

        private bool HandleLogin(HttpListenerContext context, string path, byte[] body)
        {
            Account account;
            switch (path)
            {
                case "/rest.php":
                    if (context.Request.QueryString["nsp_svc"] != "GOpen.User.getInfo")
                    {
                        return false;
                    }
                    account = State.FindByAccessToken(context.Request.QueryString["access_token"]);
                    if (account == null)
                    {
                        Reply(context, 401, new { error = "invalid access token" });
                        return true;
                    }
                    Reply(context, 200, new { displayName = account.UserId, headPictureURL = string.Empty, accountBrand = "1" });
                    return true;
                case "/HiCloudUserFoundationService/PC/getUserRegister":
                case "/HiCloudUserFoundationService/PC/sysConfInit":
                case "/HiCloudUserFoundationService/PC/userDeviceRegister":
                case "/HiCloudUserFoundationService/PC/userDeviceUnRegister":
                case "/HiCloudUserFoundationService/PC/pcUnRegisterResource":
                case "/pcclient/logout":
                    account = BearerAccount(context);
                    if (account == null)
                    {
                        Reply(context, 401, new { error = "invalid access token" });
                        return true;
                    }
                    break;
                default:
                    return false;
            }
            switch (path)
            {
                case "/HiCloudUserFoundationService/PC/getUserRegister":
                    Reply(context, 200, new { result = 0, resultMap = new Dictionary<string, string> { { "userStatus", UserStatusOf(account.UserId) } } });
                    break;
                case "/HiCloudUserFoundationService/PC/sysConfInit":
                    Reply(context, 200, new { Result = 0, UserStatus = UserStatusOf(account.UserId) });
                    break;
                case "/HiCloudUserFoundationService/PC/userDeviceRegister":
                    string deviceId = (string)ReadJson(body)["historyDeviceId"];
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        Reply(context, 200, new { result = 1, info = "historyDeviceId missing" });
                        break;
                    }
                    lock (devicesLock)
                    {
                        if (!devices.ContainsKey(account.UserId))
                        {
                            devices[account.UserId] = new HashSet<string>();
                        }
                        devices[account.UserId].Add(deviceId);
                    }
                    Reply(context, 200, new { result = 0 });
                    break;
                case "/HiCloudUserFoundationService/PC/userDeviceUnRegister":
                case "/HiCloudUserFoundationService/PC/pcUnRegisterResource":
                    lock (devicesLock)
                    {
                        devices.Remove(account.UserId);
                    }
                    Reply(context, 200, new { result = 0 });
                    break;
                default:
                    // logout: the session ends
                    State.EndSession(account.UserId);
                    Reply(context, 200, new { resultCode = 0 });
                    break;
            }
            return true;
        }
    }
}
