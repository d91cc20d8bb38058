/*
 * Drives the contacts page's vCard export end to end: a page call goes through PortalCaller, and
 * the result is read from the popups and the written file. RecordingMainWindow implements both
 * IContactsManager and IGlobal. Export installs it on AppManager.Instance for the length of one
 * call. It then blocks until a popup other than the loading one arrives, and restores the previous
 * managers afterwards. One test signs in with contacts on the server and expects a file. The other
 * invalidates the account's tokens and expects the failure tips and no file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CloudStub;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Portal;
using Xunit;

namespace SyreBex.Tests
{
    /// <summary>
    /// The contacts page's export, from the page call to the file and the tips; the test plays the
    /// main window's part (the file dialog answers with a path, the popups are recorded).
    /// </summary>
    [Collection(TestCloudServer.Collection)]
    public class ContactsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own unique file
        /// name under the temp folder.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "contacts-" + Guid.NewGuid().ToString("N") + ".vcf");

        [Fact]
        public void APageCallWritesTheServersContactsToTheChosenFile()
        {
            Account account = TestCloudServer.SignIn("contacts-user");
            // Contacts are held on the server-side account as name to phone number; the export
            // must fetch them from there.
            account.Contacts["Ann Lee"] = "+86 10 1234";
            account.Contacts["Bo Chen"] = "+86 21 5678";

            RecordingMainWindow window = Export();

            // The order matters: the loading popup comes first, and the tips popup that follows is
            // what completes Result.
            Assert.Equal(new[] { PopupType.PopupEnum.ExportVcf_Loading, PopupType.PopupEnum.TipsWindow }, window.Popups.ToArray());
            // Both popups receive the path returned by ShowExportFolderBrowserDialog.
            Assert.Equal(new[] { file, file }, window.Paths.ToArray());
            string vCards = File.ReadAllText(file);
            // Each contact must appear as an FN line then a TEL line, each ended by CRLF.
            Assert.Contains("FN:Ann Lee\r\nTEL:+86 10 1234\r\n", vCards);
            Assert.Contains("FN:Bo Chen\r\nTEL:+86 21 5678\r\n", vCards);
            File.Delete(file);
        }

        [Fact]
        public void ARefusedExportGivesTheFailureTipsAndNoFile()
        {
            Account account = TestCloudServer.SignIn("contacts-refused-user");
            account.Contacts["Ann Lee"] = "+86 10 1234";
            // Neither token works any more: the server refuses the export.
            TestCloudServer.Server.State.EndSession(account.UserId);
            // Both the session and the access token are now invalid on the server.
            TestCloudServer.Server.State.ExpireAccessToken(account.UserId);

            RecordingMainWindow window = Export();

            Assert.Equal(new[] { PopupType.PopupEnum.ExportVcf_Loading, PopupType.PopupEnum.TipsFailWindow }, window.Popups.ToArray());
            // No partial file may be left behind after a refused export.
            Assert.False(File.Exists(file));
        }

        private RecordingMainWindow Export()
        {
            // The current managers are kept so the finally block can put them back for later tests
            // in the collection.
            var window = new RecordingMainWindow(file);
            IContactsManager savedManager = AppManager.Instance.ContactsManager;
            IGlobal savedGlobal = AppManager.Instance.Global;
            AppManager.Instance.ContactsManager = window;
            AppManager.Instance.Global = window;
            try
            {
                // The arguments array holds one null element; it is not itself null.
                PortalCaller.Call(new PortalCallPCEventArgs("Contacts", "ExportContacts", new object[] { null }));
                // The export can finish after Call returns, so the test waits up to 30 seconds for
                // the ending popup and fails if none comes.
                Assert.True(window.Result.Task.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                AppManager.Instance.ContactsManager = savedManager;
                AppManager.Instance.Global = savedGlobal;
            }
            return window;
        }

        private class RecordingMainWindow : IContactsManager, IGlobal
        {
            private readonly string chosenFile;

            public RecordingMainWindow(string chosenFile)
            {
                this.chosenFile = chosenFile;
            }

            public List<PopupType.PopupEnum> Popups { get; } = new List<PopupType.PopupEnum>();

            public List<string> Paths { get; } = new List<string>();

            /// <summary>
            /// Set by the popup that ends the export.
            /// </summary>
            public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>();

            /// <summary>
            /// A fixed cookie set, required by IGlobal.
            /// </summary>
            public Dictionary<string, string> DicCookies { get; } = new Dictionary<string, string> { { "session", "contacts-page" } };

            public void ShowExportFolderBrowserDialog(Action<string> callBack)
            {
                // Answers the dialog at once with the preset path, as a user choosing that file
                // would.
                callBack(chosenFile);
            }

            public void ExportLoading(PopupType.PopupEnum popupType, string folderPath)
            {
                Popups.Add(popupType);
                Paths.Add(folderPath);
                // Any popup other than loading ends the export. TaskCompletionSource.SetResult
                // throws if called a second time, so only one ending popup per export is expected.
                if (popupType != PopupType.PopupEnum.ExportVcf_Loading)
                {
                    Result.SetResult(true);
                }
            }
        }
    }
}
