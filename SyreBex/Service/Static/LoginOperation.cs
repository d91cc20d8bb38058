/*
 * Runs the login steps against the portal and stores their results in ShareData.
 * LoginBeginOperation trades the auth code for AT, RT and user id. LoginEndOperation and
 * UserDeviceRegister then send further requests. LoginEnd persists the auto-login choice and the
 * protected RT through ConfigEntityManager and makes a new IPC signature source. GetCutHeadImage
 * is separate and only fetches an avatar.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Media.Imaging;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.Basic;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 登录流程：授权码换取 AT/RT，登录后取用户状态，注册设备，登录结束时保存 RT 并生成 IPC 签名
    /// </summary>
    public class LoginOperation
    {
        private static readonly LoginOperation instance = new LoginOperation();

        public static LoginOperation Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 用授权码换取 AT、RT，成功后写入 ShareData.UserInfo
        /// </summary>
        public LoginErrorCode LoginBeginOperation(string authCode)
        {
            LogHelper.WriteTraceLog("[LoginOperation.LoginBeginOperation] get AT by auth code");
            // The code goes as an anonymous object with a single property named code.
            var result = PCInterfaceFactory.Instance.HttpRequest<ResultATByCode>(PortalInferfaceType.PortalGetATByOuthCode, new { code = authCode });
            // A missing token or refresh token counts as GetAT. On any failure nothing is written,
            // so the previous AT and RT stay.
            if (result == null || string.IsNullOrEmpty(result.token) || string.IsNullOrEmpty(result.refreshToken))
            {
                return LoginErrorCode.GetAT;
            }
            if (string.IsNullOrEmpty(result.userId))
            {
                return LoginErrorCode.GetUserId;
            }
            ShareData.UserInfo.AT = result.token;
            ShareData.UserInfo.RT = result.refreshToken;
            ShareData.UserInfo.UserId = result.userId;
            return LoginErrorCode.Suc;
        }

        /// <summary>
        /// 取到 AT 之后：查询用户状态(例如 "I" 为未激活的静默用户)
        /// </summary>
        public LoginErrorCode LoginEndOperation()
        {
            // The body is a ready JSON string naming the fields asked for; only userStatus is read
            // back.
            var resultModel = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.getUserState, "{\"params\": [\"userStatus\",\"validToTime\"]}");
            if (resultModel == null || resultModel.result != 0)
            {
                return LoginErrorCode.UserReg;
            }
            // Without a userStatus entry the call still succeeds, and ShareData.UserStatus keeps
            // its previous value.
            if (resultModel.resultMap != null && resultModel.resultMap.ContainsKey("userStatus"))
            {
                ShareData.UserStatus = resultModel.resultMap["userStatus"];
            }
            return LoginErrorCode.Suc;
        }

        /// <summary>
        /// 登录窗口关闭前：保存自动登录的选择，自动登录时加密保存 RT，否则删除；生成本次与同步程序通信的 IPC 签名
        /// </summary>
        public void LoginEnd()
        {
            ShareData.UserPropertiesShow.IsAutoLogin = ShareData.UserInfo.IsAutoLogin;
            // Stored as the text "1" or "0".
            ShareData.SaveUserProperty("IsAutoLogin", ShareData.UserInfo.IsAutoLogin ? "1" : "0");
            // Auto-login with an empty RT falls to the else branch, so the saved RT is removed
            // rather than stored empty.
            if (ShareData.UserInfo.IsAutoLogin && !string.IsNullOrEmpty(ShareData.UserInfo.RT))
            {
                // The RT is UTF-8 encoded and passed through SecurityHelper.Protect;
                // RTChangeAT.DecryptGetAT reverses this with Unprotect and UTF-8 decoding.
                ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.RT, SecurityHelper.Protect(Encoding.UTF8.GetBytes(ShareData.UserInfo.RT)));
            }
            else
            {
                ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.RT, null);
            }
            // Format "N" gives 32 hex digits without hyphens; every call makes a new value.
            ShareData.IPCSignSrc = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 把本机注册为用户的设备
        /// </summary>
        public LoginErrorCode UserDeviceRegister()
        {
            // historyDeviceId comes from ConfigEntityManager.GetGuid; the two fixed numbers are
            // sent as they stand.
            var request = new UserDeviceRegisterRequest
            {
                historyDeviceType = 3,
                historyDeviceId = ConfigEntityManager.GetInstance().GetGuid(),
                signVersion = 2
            };
            var response = PCInterfaceFactory.Instance.HttpRequest<UserDeviceRegisterResponse>(BasicType.UserDeviceRegister, request);
            if (response == null || response.result != 0)
            {
                // With no response, response?.info is null and the log text ends after the colon.
                LogHelper.WriteErrorLog("[LoginOperation.UserDeviceRegister] failed: " + response?.info);
                return LoginErrorCode.UserReg;
            }
            return LoginErrorCode.Suc;
        }

        /// <summary>
        /// 下载头像，失败时返回 null
        /// </summary>
        public BitmapImage GetCutHeadImage(Uri uri)
        {
            try
            {
                byte[] data;
                using (var client = new WebClient())
                {
                    data = client.DownloadData(uri);
                }
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the image no longer depends on
                // the MemoryStream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                // A frozen image can be used from threads other than the one that built it.
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                // Download and decode errors both end here: logged, then null.
                LogHelper.WriteErrorLog(ex);
                return null;
            }
        }
    }
}
