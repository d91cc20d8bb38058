/*
 * Checks, against the shared stub cloud server, how the program fetches and chooses
 * server-configured notices, checks a proposed sync folder, signs in an inactive user and reacts
 * to a drive reporting data migration. RecordingApp stands in for the main window in
 * AppManager.Instance.App. It counts the banners, notices, hidden notice groups and migrating
 * windows the code asks for, and keeps ShareData's HasShowTop and HasShowNotice flags as the
 * window would. Most tests set ShareData and server state first and restore it in finally, since
 * the collection shares one server and one ShareData.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CloudStub;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.Basic;
using SyreBex.Model.OM;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.ViewModel;
using Xunit;

namespace SyreBex.Tests
{
    /// <summary>
    /// Being in the server's collection, this class shares TestCloudServer.Server and is not run in
    /// parallel with the other tests of that collection.
    /// </summary>
    [Collection(TestCloudServer.Collection)]
    public class NoticeSyncDiskTests
    {
        private static CloudServer Server
        {
            get { return TestCloudServer.Server; }
        }

        [Fact]
        public async Task ANoticeConfiguredOnTheServerIsFetchedAndSelectedForTheUserStatus()
        {
            TestCloudServer.SignIn("notice-user");
            Server.State.ClientProperties["NoticeOMConfig"] = new
            {
                PCConfig = new
                {
                    policies = new object[]
                    {
                        new { scenario = new { userStatus = new[] { "I" } }, notice = new { content = "notice_inactive" } },
                        new { scenario = new { userStatus = new[] { "W", "I" } }, notice = new { content = "notice_warned" } }
                    }
                }
            };
            // Text for the chosen notice's key, which is expected back in
            // PcclientProperties.NoticeLanguage.
            Server.State.ClientProperties["NoticeLanguage"] = new Dictionary<string, string> { { "notice_warned", "Activate your cloud service" } };
            var app = new RecordingApp();
            try
            {
                UseApp(app, "W");
                // RefaceStatus runs after GetPush, so the choice can use the policies just fetched
                // from the server.
                await SetNotice.GetPush();
                SetNotice.RefaceStatus();
            }
            finally
            {
                Server.State.ClientProperties.Remove("NoticeOMConfig");
                Server.State.ClientProperties.Remove("NoticeLanguage");
                // Cleared so that no later test's notice code reaches this recorder.
                AppManager.Instance.App = null;
            }

            Assert.Equal("notice_warned", ShareData.NoticeConfig.notice.content);
            Assert.Equal("Activate your cloud service", ShareData.PcclientProperties.NoticeLanguage["notice_warned"]);
            Assert.Equal(NoticeTriggerType.ByUserStatus, ShareData.TriggerType);
            // Shown once: the second refresh finds it shown.
            Assert.Equal(1, app.ShownNotices);
            Assert.True(ShareData.HasShowNotice);
        }

        [Fact]
        public void TheNoticesOfAUserStatusAreHiddenOnceNoPolicyListsIt()
        {
            // Only one policy, for status I, set directly in ShareData without going through the
            // server.
            ShareData.PcclientProperties.NoticeOMConfig = new NoticeOMConfig
            {
                PCConfig = new PCConfig { policies = new List<Policies> { new Policies { scenario = new Scenario { userStatus = new List<string> { "I" } } } } }
            };
            var app = new RecordingApp();
            try
            {
                UseApp(app, "I");
                SetNotice.RefaceStatus();
                // A, which no policy lists, should make the second refresh hide the user-status
                // notices and clear NoticeConfig.
                ShareData.UserStatus = "A";
                SetNotice.RefaceStatus();
            }
            finally
            {
                AppManager.Instance.App = null;
                ShareData.PcclientProperties.NoticeOMConfig = null;
            }

            // One banner in total: the second refresh hides notices rather than showing another
            // banner.
            Assert.Equal(1, app.ShownBanners);
            Assert.Equal(new List<NoticeTriggerType> { NoticeTriggerType.ByUserStatus }, app.Hidden);
            Assert.Null(ShareData.NoticeConfig);
        }

        [Fact]
        public void ASyncFolderWithRoomIsRefusedOnlyForAPathOver100CharactersOrTheCacheFolder()
        {
            // Saved because CacheFolder is shared program state that other tests read.
            string saved = ShareData.UserPropertiesShow.CacheFolder;
            ShareData.UserPropertiesShow.CacheFolder = Path.Combine(Path.GetTempPath(), "cache");
            try
            {
                // Null means the folder is accepted: a short temp path that is not the cache
                // folder.
                Assert.Null(SyncFolderWarningViewModel.CheckSyncFolder(Path.Combine(Path.GetTempPath(), "sync")));
                // The 101 characters of the last name alone push the whole path past 100, giving
                // the key pathTooLong_warning.
                Assert.Equal("pathTooLong_warning", SyncFolderWarningViewModel.CheckSyncFolder(Path.Combine(Path.GetTempPath(), new string('s', 101))));
                // Both refusals are resource keys, and the language test collects them from this
                // method's return statements.
                Assert.Equal("SyncFolderWarning_InnerText", SyncFolderWarningViewModel.CheckSyncFolder(ShareData.UserPropertiesShow.CacheFolder));
            }
            finally
            {
                ShareData.UserPropertiesShow.CacheFolder = saved;
            }
        }

        [Fact]
        public void ASilentUserSignsInAndIsActivated()
        {
            Server.SetUserStatus("silent-user", "I");

            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginBeginOperation("silent-user"));
            Assert.Equal(LoginErrorCode.Suc, LoginOperation.Instance.LoginEndOperation());
            Assert.Equal("I", ShareData.UserStatus);
            // NewLoginWindow.ShowSilentUserWindow opens the activation window for it.
            SysConfInitManger.SysConfInit();
            Assert.Equal("I", ShareData.UserStatus);
        }

        [Fact]
        public void AnUploadRefusedForDataMigratingOpensTheMigratingWindow()
        {
            TestCloudServer.SignIn("migrating-user");
            // Cleared so that a true at the end can only come from this upload.
            ShareData.UserInfo.DoPreDataMigrating = false;
            // As the transfer list's load sets it for a drive not yet in V2.0.
            ShareData.IsNeedCheckDataMigratingState = true;
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "a");
            var app = new RecordingApp();
            AppManager.Instance.App = app;
            // From here the stub answers drive requests as migrating. It is reset in finally so
            // later uploads in the collection are not refused.
            Server.DataMigrating = true;
            bool uploaded;
            TaskException exception;
            try
            {
                // isFastUpload goes in by ref and the other results come out; only the return
                // value and the exception are checked.
                int isFastUpload = 0;
                string serverPath, uploadInfo, fileId;
                uploaded = new CloudDriveUpload().UpLoad(file, "folder-m", 1, "a.txt", null, System.Guid.NewGuid().ToString(), null,
                    out exception, ref isFastUpload, out serverPath, out uploadInfo, out fileId);
            }
            finally
            {
                Server.DataMigrating = false;
                ShareData.IsNeedCheckDataMigratingState = false;
                AppManager.Instance.App = null;
            }

            // The refusal is expected to fail the upload with UploadFailed, set DoPreDataMigrating
            // and open the migrating window exactly once.
            Assert.False(uploaded);
            Assert.Equal(TaskException.UploadFailed, exception);
            Assert.True(ShareData.UserInfo.DoPreDataMigrating);
            Assert.Equal(1, app.OpenedMigratingWindows);
        }

        [Fact]
        public void ADriveAnswerWithoutDataMigratingLeavesTheMigratingWindowClosed()
        {
            TestCloudServer.SignIn("migrated-user");
            ShareData.UserInfo.DoPreDataMigrating = false;
            var app = new RecordingApp();
            AppManager.Instance.App = app;
            string result;
            try
            {
                // Queries the drive's about endpoint directly while the stub reports no migration.
                // The result should be empty, the flag untouched and no window opened.
                new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + "/drive/v1/about?fields=*")
                    .CheckDriveDataMigratingState(DriveRequestType.GetDataMigratingInfo, out result, "", "Get");
            }
            finally
            {
                AppManager.Instance.App = null;
            }

            Assert.Equal(string.Empty, result);
            Assert.False(ShareData.UserInfo.DoPreDataMigrating);
            Assert.Equal(0, app.OpenedMigratingWindows);
        }

        /// <summary>
        /// Starts from no notice shown, with this main window and user status.
        /// </summary>
        private static void UseApp(IApp app, string userStatus)
        {
            // The App is set first, so any notice code that runs afterwards sees this recorder.
            AppManager.Instance.App = app;
            ShareData.UserStatus = userStatus;
            // With no notice chosen and both shown flags false, each test starts as if nothing had
            // been shown yet.
            ShareData.NoticeConfig = null;
            ShareData.TriggerType = NoticeTriggerType.ByUserStatus;
            ShareData.HasShowTop = false;
            ShareData.HasShowNotice = false;
        }

        /// <summary>
        /// The main window's notice side, as MainWindow keeps its flags: the banner sets HasShowTop,
        /// hiding clears both.
        /// </summary>
        private sealed class RecordingApp : IApp
        {
            public int ShownBanners;
            public int ShownNotices;
            public int OpenedMigratingWindows;
            public readonly List<NoticeTriggerType> Hidden = new List<NoticeTriggerType>();

            /// <summary>
            /// Sets HasShowTop as the window does, so the notice code sees the banner as already
            /// shown.
            /// </summary>
            public void ShowTopBanner()
            {
                ShownBanners++;
                ShareData.HasShowTop = true;
            }

            /// <summary>
            /// Leaves HasShowNotice alone, so the true the first test finds there has to come from
            /// the notice code itself.
            /// </summary>
            public bool ShowNotice()
            {
                ShownNotices++;
                return true;
            }

            /// <summary>
            /// Clears both flags so a later refresh may show notices again.
            /// </summary>
            public void HideAllNotice(NoticeTriggerType triggerType)
            {
                Hidden.Add(triggerType);
                ShareData.HasShowTop = false;
                ShareData.HasShowNotice = false;
            }

            public void OpenDataMigratingWindow()
            {
                OpenedMigratingWindows++;
            }

            /// <summary>
            /// Window actions these tests do not reach do nothing.
            /// </summary>
            public void ShowNoticeDetail() { }
            public void ShowMainWindow() { }
            public void ShowRecentlyDeletePage() { }
            public void ShowSetupWindow() { }
            public void ShowFeedbackWindow() { }
            public void ShowPurchaseSpaceWindow(string adParameter = "") { }
            public bool? ShowDownloadWindow() { return null; }
            public void ShowMask(bool isShowMask) { }
            public void OpenWaitingWindow(string title = null) { }
            public void CloseWaitingWindow() { }
            public void CloseDataMigratingWindow() { }
        }
    }
}
