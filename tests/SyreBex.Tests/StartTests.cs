/*
 * Tests of sign-in and sign-out against the stub server that the collection fixture starts. The
 * first test signs in from an auth code and registers the device. It then checks the same account
 * from every side: the server's record, ShareData, the protected refresh token in the config store
 * and the auto sign-in property. The second test checks that an empty code is refused. The third
 * signs in, runs the logout steps in the order the program takes them, and checks that both the
 * server and the local state have forgotten the device and the tokens.
 */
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
    /// <summary>
    /// Membership in the collection makes the fixture start the stub server before this class's
    /// first test, and puts these tests in line with the others that change the static ShareData.
    /// </summary>
    [Collection(TestCloudServer.Collection)]
    public class StartTests
    {
        private static CloudServer Server
        {
            get { return TestCloudServer.Server; }
        }

        [Fact]
        public void SignInFromAnAuthCodeLeavesTheUserInShareDataTheDeviceRegisteredAndTheAutoSignInChoiceStored()
        {
            ShareData.LoadUserProperties();
            // The stored choice is reset to "0" first, so the true value read after registration
            // can only have been written by this sign-in and not by an earlier test.
            ShareData.SaveUserProperty("IsAutoLogin", "0");
            // The page's choice, as BaseLoginViewModel.GetAuthCode takes it.
            ShareData.UserInfo.IsAutoLogin = true;

            // Each step must return Suc before the next runs: begin with the code, end, finish the
            // login, then register the device.
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginBeginOperation("start-user"));
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginEndOperation());
            LoginOperation.Instance.LoginEnd();
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.UserDeviceRegister());
            // The next start reads it (App.OnStartup) and signs in automatically.
            ShareData.LoadUserProperties();
            Assert.True(ShareData.UserPropertiesShow.IsAutoLogin);

            // The server's account for the access token the client now holds; the asserts that
            // follow tie the client's user id and refresh token to that one account.
            Account account = Server.State.FindByAccessToken(ShareData.UserInfo.AT);
            Assert.Equal("start-user", account.UserId);
            Assert.Equal("start-user", ShareData.UserInfo.UserId);
            Assert.Equal(account.RefreshToken, ShareData.UserInfo.RT);
            Assert.Equal("N", ShareData.UserStatus);
            Assert.False(string.IsNullOrEmpty(ShareData.IPCSignSrc));
            // The refresh token is saved protected, so unprotecting it and decoding it as UTF-8
            // must give back the server's token exactly.
            byte[] savedRT = (byte[])ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.RT);
            Assert.Equal(account.RefreshToken, Encoding.UTF8.GetString(SecurityHelper.Unprotect(savedRT)));
            // The device's GUID from the config store must be among the devices the server lists
            // for this user.
            Assert.Contains(ConfigEntityManager.GetInstance().GetGuid(), Server.RegisteredDevices("start-user"));
            Assert.Equal("start-user", UIDInterface.GetUserInfo(ShareData.UserInfo.AT).displayName);
        }

        [Fact]
        public void AnEmptyAuthCodeIsRefusedAndLeavesNoToken()
        {
            // The access token is cleared first, so a null afterwards shows that the refused code
            // wrote no token, rather than one left over from another test.
            ShareData.UserInfo.AT = null;

            Assert.Equal(LoginErrorCode.GetAT, LoginOperation.Instance.LoginBeginOperation(string.Empty));
            Assert.Null(ShareData.UserInfo.AT);
        }

        [Fact]
        public void LogoutUnregistersTheDeviceOnTheServerAndForgetsTheSavedToken()
        {
            // Puts the user's tokens in ShareData and refreshes the access token, as a finished
            // login would.
            TestCloudServer.SignIn("logout-user");
            ShareData.UserInfo.IsAutoLogin = true;
            LoginOperation.Instance.LoginEnd();
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.UserDeviceRegister());
            // The refresh token is kept before logout, so it can be checked afterwards that the
            // server no longer exchanges it.
            string rt = ShareData.UserInfo.RT;

            // MainConfirmLogout tells the server, MainLogOutStopClientAsync unregisters the device
            // while online and deletes the local cache unless the AT was lost, the restart step
            // forgets the saved token.
            Assert.NotNull(PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.LogoutUrl, null));
            Assert.True(CheckNetHelper.Instance.OnlineStatus);
            PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.PCUnRegisterResource, new object(), "POST");
            Assert.False(DataTimingCheck.ATLost);
            RTChangeAT.DeleteRT();

            // After logout the server lists no device, refuses the old refresh token, and neither
            // ShareData nor the saved store yields a token.
            Assert.Empty(Server.RegisteredDevices("logout-user"));
            Assert.Null(RTChangeAT.GetAT(rt));
            Assert.Null(ShareData.UserInfo.RT);
            Assert.Null(RTChangeAT.DecryptGetAT(false));
        }
    }
}
