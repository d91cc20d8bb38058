using System;
using System.Text;
using CloudStub;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.Base;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Xunit;

namespace SyreBex.Tests
{
    [Collection(TestCloudServer.Collection)]
    public class StartTests
    {
        private static CloudServer Server
        {
            get { return TestCloudServer.Server; }
        }

        [Fact]
        public void SignInFromAnAuthCodeLeavesTheUserInShareDataAndTheDeviceRegistered()
        {
            ShareData.UserInfo.IsAutoLogin = true;

            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginBeginOperation("start-user"));
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginEndOperation());
            LoginOperation.Instance.LoginEnd();
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.UserDeviceRegister());

            Account account = Server.State.FindByAccessToken(ShareData.UserInfo.AT);
            Assert.Equal("start-user", account.UserId);
            Assert.Equal("start-user", ShareData.UserInfo.UserId);
            Assert.Equal(account.RefreshToken, ShareData.UserInfo.RT);
            Assert.Equal("N", ShareData.UserStatus);
            Assert.False(string.IsNullOrEmpty(ShareData.IPCSignSrc));
            byte[] savedRT = (byte[])ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.RT);
            Assert.Equal(account.RefreshToken, Encoding.UTF8.GetString(SecurityHelper.Unprotect(savedRT)));
            Assert.Contains(ConfigEntityManager.GetInstance().GetGuid(), Server.RegisteredDevices("start-user"));
            Assert.Equal("start-user", UIDInterface.GetUserInfo(ShareData.UserInfo.AT).displayName);
        }

        [Fact]
        public void AnEmptyAuthCodeIsRefusedAndLeavesNoToken()
        {
            ShareData.UserInfo.AT = null;

            Assert.Equal(LoginErrorCode.GetAT, LoginOperation.Instance.LoginBeginOperation(string.Empty));
            Assert.Null(ShareData.UserInfo.AT);
        }

        [Fact]
        public void LogoutEndsTheSessionOnTheServerAndForgetsTheSavedToken()
        {
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginBeginOperation("logout-user"));
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginEndOperation());
            LoginOperation.Instance.LoginEnd();
            string at = ShareData.UserInfo.AT;
            Assert.NotNull(Server.State.FindByAccessToken(at));

            // MainConfirmLogout tells the server, the restart step forgets the saved token.
            Assert.NotNull(PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.LogoutUrl, null));
            RTChangeAT.DeleteRT();

            Assert.Null(Server.State.FindByAccessToken(at));
            Assert.Null(ShareData.UserInfo.RT);
            Assert.Null(RTChangeAT.DecryptGetAT(false));
        }
    }
}
