/*
 * Tests of the update check, the installer download with its signature check, and feedback with
 * attached logs, all against the shared stub server. The server's Release decides what the update
 * check finds. Dispose clears it after each test and removes the test's own temporary folder. The
 * feedback test builds a nested log tree and zips it with ZipLogs, then uploads it with UploadLog
 * under a certificate callback that trusts the collector's certificate. It then sends the pictures
 * and the feedback, and reads back from the server the zip it received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CloudStub;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using SyreBex.Common.Helpers;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Service.FeedBackLogRequest;
using Xunit;

namespace SyreBex.Tests
{
    [Collection(TestCloudServer.Collection)]
    public class UpdateFeedbackTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "feedback-" + Guid.NewGuid().ToString("N"));

        private static CloudServer Server
        {
            get { return TestCloudServer.Server; }
        }

        private static Version Running
        {
            // The running client's version; the tests derive newer and older releases from its
            // major number.
            get { return Version.Parse(ShareData.UserPropertiesShow.Version); }
        }

        public void Dispose()
        {
            // The release lives on the shared server, so it is cleared here; otherwise later
            // update checks would still find it.
            Server.Release = null;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UpdateCheckReportsANewerVersionOnlyWhenTheServerHoldsOne()
        {
            string newer = new Version(Running.Major + 1, 0, 0, 0).ToString();
            Server.Release = new ClientRelease { Version = newer, FileName = "Setup.exe", Installer = new byte[] { 1 } };

            UpdateParameterModel found = UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Manualcheck);
            Assert.Equal(UpdateStateTypes.HasNewer, found.UpdateStateType);
            Assert.Equal(newer, found.Version);
            // The download address ends with the release's file name.
            Assert.EndsWith("/Setup.exe", found.DownloadUrl);
            // The tray menu's check speaks the CheckForUpdates_* states.
            Assert.Equal(UpdateStateTypes.CheckForUpdates_Found_Latest, UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.UserChecked).UpdateStateType);

            // An older release than the running client (which has a version of its own) is not offered.
            Server.Release.Version = new Version(Running.Major - 1, 9).ToString();
            // One major version lower with minor 9, e.g. "2.9" for a running 3.x, which stays
            // older whatever the running minor is.
            UpdateParameterModel older = UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Manualcheck);
            Assert.Equal(UpdateStateTypes.NoNewer, older.UpdateStateType);
            Assert.Null(older.Version);
        }

        [Fact]
        public void DownloadedInstallerFailingTheSignatureCheckIsNotRun()
        {
            // Bytes that carry no signature, so the check must refuse them.
            byte[] installer = Encoding.ASCII.GetBytes("MZ unsigned installer");
            Server.Release = new ClientRelease { Version = new Version(Running.Major + 1, 0).ToString(), FileName = "UnsignedSetup.exe", Installer = installer };
            UpdateParameterModel model = UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Manual);

            long reported = 0;
            // The callback keeps the last reported count; it must equal the installer's length, so
            // the final report covers every byte.
            string path = UpdateSoftwareManager.Instance.DownloadInstaller(model, (done, total) => reported = done);
            Assert.Equal(installer, File.ReadAllBytes(path));
            Assert.Equal(installer.Length, reported);

            // The refused installer is not run, and its downloaded file is deleted.
            Assert.False(UpdateSoftwareManager.Instance.RunInstaller(path));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void FeedbackWithLogsArrivesAsAZipHoldingTheLogs()
        {
            string logs = Path.Combine(folder, "log");
            // A sub-folder is included to check that nested log paths keep their place inside the
            // zip.
            Directory.CreateDirectory(Path.Combine(logs, "old"));
            File.WriteAllText(Path.Combine(logs, "trace.log"), "trace line");
            File.WriteAllText(Path.Combine(logs, "old", "error.log"), "error line");
            string picture = Path.Combine(folder, "screen.png");
            File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71 });

            string zip = ZipLogs(logs);
            string uploadUrl;
            // The validation callback is process-wide, so the previous one is saved and restored
            // in finally for every later https request.
            RemoteCertificateValidationCallback saved = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = TrustsTheCollectorCertificate;
            try
            {
                uploadUrl = UploadLog(zip);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = saved;
            }
            Assert.NotNull(uploadUrl);

            // The pictures one by one, as the view model sends them: one deleted since it was chosen is skipped.
            var attachIds = new List<string>();
            // The second picture is never created, so its request gives an empty answer and is
            // skipped; the server therefore receives a single attach id.
            foreach (string path in new[] { picture, Path.Combine(folder, "deleted.png") })
            {
                string answer = new FeedBackAnnexRequest(InterfaceDescription.FeedBackAnnexUrl) { IsAnnex = true, fileSimpleInfo = new FileSimpleInfo { fileName = Path.GetFileName(path), filePath = path } }.GetResponse();
                if (!string.IsNullOrEmpty(answer))
                {
                    attachIds.Add(JsonConvert.DeserializeObject<ProblemAnnexFeedbackModel>(answer).responseData.attachId);
                }
            }

            // The feedback carries the picture ids and the log zip's address.
            FeedBackAnnexRequest feedback = new FeedBackAnnexRequest(InterfaceDescription.FeedBackWithAnnexUrl) { Question = "Sync stops", logPath = "logFeedback.zip", attendId = attachIds };
            feedback.uploadUrls.Add(new LogZipBean { filename = "logFeedback.zip", url = uploadUrl });
            Assert.Equal("200", JsonConvert.DeserializeObject<ProblemNewFeedbackModel>(feedback.GetResponse()).responseCode);

            ReceivedFeedback received = Server.GetFeedbacks().Last();
            Assert.Equal("Sync stops", received.Question);
            Assert.Single(received.AttachIds);
            // The one log address the server received must lead to the zip that was uploaded, with
            // its entries under "log/".
            using (ZipFile file = new ZipFile(new MemoryStream(Server.GetUploadedLog(Assert.Single(received.LogUrls)))))
            {
                Assert.Equal("trace line", ReadEntry(file, "log/trace.log"));
                Assert.Equal("error line", ReadEntry(file, "log/old/error.log"));
            }
        }

        /// <summary>
        /// Stages the logs as the feedback window does (copied into a staging folder, zipped as a whole).
        /// </summary>
        private string ZipLogs(string logs)
        {
            // The logs are copied into a "log" folder inside the staging folder, which is why the
            // zip entries begin with "log/".
            string staging = Path.Combine(folder, "logFeedback");
            ZipHelper.CopyDir(logs, Path.Combine(staging, "log"));
            string zip = Path.Combine(folder, "logFeedback.zip");
            ZipHelper.CreateZip(staging, zip);
            return zip;
        }

        /// <summary>
        /// The feedback window's log upload chain, in its order and with its addresses: upload domain and
        /// token, upload address and success report over https at that domain, the upload between them.
        /// Returns the upload address once the server confirms it, else null.
        /// </summary>
        private static string UploadLog(string zip)
        {
            FileSimpleInfo fsi = new FileSimpleInfo();
            GetUploadInfo uploadInfo = null;
            // The first request goes to the feedback log address and gives the upload domain and
            // its access token.
            GetUploadserverDomain domain = JsonConvert.DeserializeObject<GetUploadserverDomain>(new FeedBackLogRequest(InterfaceDescription.FeedBackLogUrl + InterfaceDescription.FeedBackLogGetServerDomain + "?appID=1", "", FeedBackLogRequestType.FeedBackLogRequestEnum.getServerDomain, uploadInfo, fsi).GetResponse());
            fsi.fileName = "logFeedback.zip";
            fsi.filePath = zip;
            // The file's name and path are set before this request, and the request goes over
            // https to the returned domain with that token.
            uploadInfo = JsonConvert.DeserializeObject<GetUploadInfo>(new FeedBackLogRequest("https://" + domain.serverDomain + InterfaceDescription.FeedBackLogGetUploadInfo + "?appID=1", domain.accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum.getUploadInfo, uploadInfo, fsi).GetResponse());
            string uploadUrl = uploadInfo.uploadInfoList[0].uploadUrl;
            // Anything other than "OK" from the upload ends the chain without reporting success.
            if (new FeedBackUploadLogRequest(uploadUrl, uploadInfo, fsi, "obs.storage.example").GetResponse() != "OK")
            {
                return null;
            }
            UploadLogSuccess success = JsonConvert.DeserializeObject<UploadLogSuccess>(new FeedBackLogRequest("https://" + domain.serverDomain + InterfaceDescription.FeedBackLogUploadSuccessInfo + "?appID=1", domain.accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum.uploadSuccess, uploadInfo, fsi).GetResponse());
            // The address is returned only when the success report's reason is "success".
            return success.reason == "success" ? uploadUrl : null;
        }

        /// <summary>
        /// The trust of a machine that imported the collector's certificate as a root: the system's
        /// verdict stands, except that a chain ending in that very certificate is trusted.
        /// </summary>
        private static bool TrustsTheCollectorCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // A clean verdict is kept. Chain errors alone are accepted only when the chain's last
            // element, its root, equals the collector's certificate; any other error, such as a
            // name mismatch, is refused.
            return errors == SslPolicyErrors.None || (errors == SslPolicyErrors.RemoteCertificateChainErrors
                && chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Equals(Server.LogCollectorCertificate));
        }

        private static string ReadEntry(ZipFile file, string name)
        {
            // The entry's presence is asserted first, so a missing path fails here with a clear
            // message.
            ZipEntry entry = file.GetEntry(name);
            Assert.NotNull(entry);
            using (StreamReader reader = new StreamReader(file.GetInputStream(entry)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
