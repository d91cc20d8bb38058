/*
 * Drive transfer tests that run the client's own upload and download code against the stub drive
 * and check the result on the server or on disk. SignIn prepares every test: a signed-in user, new
 * random sync keys, a two-entry key list, 64 KB slices and freshly initialised task managers.
 * NewFile writes a random 200 KB file, and SavedUploadTask stores its task row through Insert, so
 * view models and later reloads read the same table. RunToEnd starts a view model on the thread
 * pool and polls through WaitUntil until the task has finished and its manager's queue is empty.
 * StoredContent decrypts the stored slices with the key derived from the file's HMAC, so uploads
 * can be compared byte for byte.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CloudStub;
using Newtonsoft.Json;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using Xunit;
using TaskException = SyreBex.Common.Enum.TaskException;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;
using TaskType = SyreBex.Common.Enum.TaskType;

namespace SyreBex.Tests
{
    /// <summary>
    /// Uploads, downloads and the transfer lists against the stub's drive, with slices of 64 KB so that
    /// a file of 200 KB goes in four fragments.
    /// </summary>
    [Collection(TestCloudServer.Collection)]
    public class TransferTests
    {
        /// <summary>
        /// 204800 bytes at 64 KB slices is 3.125 slices: three full slices of 65536 bytes and one
        /// of 8192, which is why the tests expect four objects.
        /// </summary>
        private const int FileSize = 200 * 1024;

        private static CloudServer Server
        {
            get { return TestCloudServer.Server; }
        }

        /// <summary>
        /// Signs a user in with the drive keys the key service hands out after login.
        /// </summary>
        private static Account SignIn(string code)
        {
            Account account = TestCloudServer.SignIn(code);
            // The slice size is a property of the one server that all tests share, so it is set
            // again before each test uploads.
            Server.Drive.SliceSize = 64 * 1024;
            // New random keys of the lengths passed here are made on every sign-in, so no two
            // tests share file keys.
            ShareData.UserInfo.G_SyncUserKey = EncryptHelper.CreateSecretKey(16);
            ShareData.UserInfo.G_SyncUserKey_Sefek = EncryptHelper.CreateSecretKey(32);
            // The per-user HMAC key that StoredContent uses again to derive the same key and IV
            // the client used.
            ShareData.UserInfo.G_HMAC_MK1_KEY = "hmac-" + code;
            // A key list with one entry of type 1 and one of type 3.
            ShareData.UserInfo.UserKeysInfo = new UserKeysInfoModel
            {
                keys = new List<EncryptedKeyModel> { new EncryptedKeyModel { keyType = 1, keyUuid = "key-1" }, new EncryptedKeyModel { keyType = 3, keyUuid = "key-3" } }
            };
            // Both task managers are initialised again on every sign-in, before any view model is
            // started.
            TaskManager<UploadTask>.Instance.Init(1);
            TaskManager<DownloadTask>.Instance.Init(1);
            return account;
        }

        private static string NewFile(string name)
        {
            // Each file gets its own GUID-named folder, so tests that reuse a file name never
            // overwrite each other's files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var content = new byte[FileSize];
            // The seed comes from the name's hash, so within a run the content depends only on the
            // name; the changed-file test relies on two different names giving different bytes.
            new Random(name.GetHashCode()).NextBytes(content);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// The file as stored on the server: its slices decrypted with the key the client derives from
        /// the file's HMAC.
        /// </summary>
        private static byte[] StoredContent(StoredDriveFile file, string localPath)
        {
            // HMAC-SHA256 gives 32 bytes: the first 16 are used as the AES key and the next 16 as
            // the IV.
            byte[] hmac = FileHelper.GetHmacSHA256(localPath, Encoding.UTF8.GetBytes(ShareData.UserInfo.G_HMAC_MK1_KEY));
            // Each slice is decrypted on its own and the results are joined in the ObjectKeys
            // order, which is the file's order.
            return file.ObjectKeys.SelectMany(k => AESCBCUtils.Decrypt(Server.Drive.FindObject(k).Data, hmac.Take(16).ToArray(), hmac.Skip(16).Take(16).ToArray())).ToArray();
        }

        private static UploadTask SavedUploadTask(string localPath, string folder)
        {
            // Only the fields a newly chosen upload has; status, FileId and breakpoint are left
            // for the upload to fill in.
            var task = new UploadTask
            {
                TransferId = Guid.NewGuid().ToString(),
                TaskType = TaskType.DriveUpload,
                FileName = Path.GetFileName(localPath),
                TotalLength = new FileInfo(localPath).Length,
                StartTime = DateTime.Now,
                LocalPath = localPath,
                RelativePath = folder
            };
            Insert("UploadTask", task, SaveManager.Instance.UploadTaskTrans);
            return task;
        }

        private static void Insert<T>(string table, T task, ITransObject<T> trans)
        {
            // The columns are derived from the parameter names by dropping their first character;
            // for example, a parameter "@FileName" gives the column FileName.
            SQLiteParameter[] parameters = trans.TransToParameter(task);
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table,
                string.Join(", ", parameters.Select(p => p.ParameterName.Substring(1))), string.Join(", ", parameters.Select(p => p.ParameterName)));
            // Waiting on the write ensures the row exists before a view model or a later SELECT
            // reads the table.
            SQLiteDBHelper.Instance.FastExecuteItemAsync(sql, task, trans).Wait();
        }

        /// <summary>
        /// A file uploaded to the drive, a new download folder, and the file's download task as the transfer
        /// window makes one, under the given name.
        /// </summary>
        private static DownloadTask DriveDownloadTask(string code, string fileName, out string path)
        {
            // The file is first uploaded through the upload view model, so the server holds it and
            // the task can carry its FileId.
            SignIn(code);
            path = NewFile(Path.GetFileName(fileName));
            var upload = new UploadViewModel(SavedUploadTask(path, "folder-" + code));
            RunToEnd(upload);
            Assert.Equal(TaskStatus.Completed, upload.Task.TaskStatus);
            // A new, not yet created download folder on every call, so no earlier file or partial
            // file is found there.
            ShareData.UserPropertiesShow.DownLoadFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            return new DownloadTask
            {
                TaskType = TaskType.DriveCloudDiskDownload,
                TransferId = Guid.NewGuid().ToString(),
                FileName = fileName,
                StartTime = DateTime.Now,
                TotalLength = FileSize,
                FileId = upload.Task.FileId,
                UniqueId = FileHelper.GetSHA256Stream(path)
            };
        }

        private static void RunToEnd<T>(CloudTaskViewModel<T> viewModel) where T : CloudTask
        {
            // Returns at once; the task runs on the thread pool, and the wait below observes it.
            viewModel.StartToThreadPool();
            // The task leaves the queue after Run has queued its row's update, so reads that follow see it.
            WaitUntil(() => viewModel.Task.TaskStatus != TaskStatus.Waiting && viewModel.Task.TaskStatus != TaskStatus.Running &&
                TaskManager<T>.Instance.TaskListCount == 0);
        }

        /// <summary>
        /// Polls every 20 ms and fails the test once 60 seconds have passed without the condition
        /// becoming true.
        /// </summary>
        private static void WaitUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "the task did not end");
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void AFileOfSeveralSlicesUploadedThroughCloudDriveUploadArrivesWhole()
        {
            Account account = SignIn("upload-user");
            string path = NewFile("report.bin");

            TaskException exception;
            // Starts at 0 and is passed by ref, so UpLoad can report through it.
            int isFastUpload = 0;
            string serverPath, uploadInfo, fileId;
            bool uploaded = new CloudDriveUpload().UpLoad(path, "folder-a", FileSize, "report.bin", null, Guid.NewGuid().ToString(), null,
                out exception, ref isFastUpload, out serverPath, out uploadInfo, out fileId);

            // The exception is shown as the message when the upload fails.
            Assert.True(uploaded, exception.ToString());
            StoredDriveFile file = Server.Drive.GetFile(account.UserId, fileId);
            Assert.Equal("report.bin", file.FileName);
            Assert.Equal("folder-a", file.ParentFolder);
            Assert.Equal(4, file.ObjectKeys.Count);
            Assert.Equal(File.ReadAllBytes(path), StoredContent(file, path));
            // The account's used space grows by exactly the file's 204800 bytes.
            Assert.Equal(FileSize, account.UsedSpace);
            // The returned breakpoint JSON counts all four slices as uploaded.
            Assert.Equal(4, JsonConvert.DeserializeObject<DriveBreakpointInfo>(uploadInfo).alreadyUploadSliceNum);
        }

        /// <summary>
        /// Skipped on Mono by the attribute defined at the end of this class.
        /// </summary>
        [WindowsFact]
        public void TheKeysExchangedAtSignInEncryptAnUploadThatArrivesWhole()
        {
            Account account = SignIn("key-user");
            // After the exchange, the server's keys of data type 1 must equal, in order, the two
            // keys the client now holds.
            SyncUserKeyService.InitSyncUserKey();
            Assert.Equal(Server.KeysOf(account.UserId).Keys.Where(k => k.DataType == 1).Select(k => k.Key),
                new[] { ShareData.UserInfo.G_SyncUserKey, ShareData.UserInfo.G_SyncUserKey_Sefek });
            string path = NewFile("keyed.bin");

            TaskException exception;
            int isFastUpload = 0;
            string serverPath, uploadInfo, fileId;
            bool uploaded = new CloudDriveUpload().UpLoad(path, "folder-k", FileSize, "keyed.bin", null, Guid.NewGuid().ToString(), null,
                out exception, ref isFastUpload, out serverPath, out uploadInfo, out fileId);

            Assert.True(uploaded, exception.ToString());
            // The stored content decrypts to the local file, so the exchanged keys were the ones
            // used to encrypt it.
            Assert.Equal(File.ReadAllBytes(path), StoredContent(Server.Drive.GetFile(account.UserId, fileId), path));
        }

        [Fact]
        public void ADriveFileDownloadedThroughDownloadViewModelLandsByteForByteInTheDownloadFolder()
        {
            Account account = SignIn("download-user");
            string path = NewFile("photo.raw");
            var upload = new UploadViewModel(SavedUploadTask(path, "folder-b"));
            RunToEnd(upload);
            Assert.Equal(TaskStatus.Completed, upload.Task.TaskStatus);

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ShareData.UserPropertiesShow.DownLoadFolder = folder;
            // The file name includes a sub-folder, and the file is expected to land under the same
            // sub-folder inside the download folder.
            var task = new DownloadTask
            {
                TaskType = TaskType.DriveCloudDiskDownload,
                TransferId = Guid.NewGuid().ToString(),
                FileName = "Galvorio Drive" + Path.DirectorySeparatorChar + "photo.raw",
                StartTime = DateTime.Now,
                TotalLength = FileSize,
                FileId = upload.Task.FileId,
                UniqueId = FileHelper.GetSHA256Stream(path)
            };
            // True here, as in every fresh download in these tests; the resumed ones pass false.
            var download = new DownloadViewModel(task, true);
            RunToEnd(download);

            Assert.Equal(TaskStatus.Completed, task.TaskStatus);
            Assert.Equal(Path.Combine(folder, "Galvorio Drive", "photo.raw"), task.LocalPath);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(task.LocalPath));
            // Once the download completes, no partial file with the ".download" suffix is left
            // next to the result.
            Assert.False(File.Exists(task.LocalPath + ".download"));
        }

        [Fact]
        public void AResumedDriveDownloadWhoseFileIsGoneFailsWithItsCause()
        {
            SignIn("gone-user");
            ShareData.UserPropertiesShow.DownLoadFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // No upload is made and the FileId is one the server does not hold, so the resumed
            // download can only fail.
            var task = new DownloadTask
            {
                TaskType = TaskType.DriveCloudDiskDownload,
                TransferId = Guid.NewGuid().ToString(),
                FileName = "Galvorio Drive" + Path.DirectorySeparatorChar + "gone.raw",
                StartTime = DateTime.Now,
                TotalLength = FileSize,
                FileId = "deleted-file"
            };
            var download = new DownloadViewModel(task, false);

            RunToEnd(download);

            Assert.Equal(TaskStatus.Error, task.TaskStatus);
            // The failure is reported with the request error as its cause, not just an error
            // status.
            Assert.Equal(TaskException.RequestError, download.TaskException);
        }

        [Fact]
        public void ADriveDownloadResumedAfterTheFileChangedStartsAgainFromItsFirstByte()
        {
            string path;
            DownloadTask task = DriveDownloadTask("changed-user", "Galvorio Drive" + Path.DirectorySeparatorChar + "notes.raw", out path);
            // The task and its partial file are of the file's earlier content.
            string earlier = NewFile("notes-earlier.raw");
            // The task's hash now matches the earlier content, not the current one.
            task.UniqueId = FileHelper.GetSHA256Stream(earlier);
            task.LocalPath = Path.Combine(ShareData.UserPropertiesShow.DownLoadFolder, "Galvorio Drive", "notes.raw");
            Directory.CreateDirectory(Path.GetDirectoryName(task.LocalPath));
            // A partial file of 102400 bytes of the earlier content, which is more than one 64 KB
            // slice; the result must still equal the current file, so none of it may be kept.
            File.WriteAllBytes(task.LocalPath + ".download", File.ReadAllBytes(earlier).Take(100 * 1024).ToArray());

            RunToEnd(new DownloadViewModel(task, false));

            Assert.Equal(TaskStatus.Completed, task.TaskStatus);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(task.LocalPath));
        }

        [Fact]
        public void ADriveDownloadStopsAtASliceWithoutAddressAndResumesFromIt()
        {
            string path;
            DownloadTask task = DriveDownloadTask("slice-user", "Galvorio Drive" + Path.DirectorySeparatorChar + "clip.raw", out path);
            // The second slice's object, taken from ObjectKeys[1], is marked unconfirmed, so the
            // first run stops there with a request error.
            StoredDriveObject second = Server.Drive.FindObject(Server.Drive.GetFile("slice-user", task.FileId).ObjectKeys[1]);
            second.Confirmed = false;
            var download = new DownloadViewModel(task, true);
            RunToEnd(download);
            Assert.Equal(TaskStatus.Error, task.TaskStatus);
            Assert.Equal(TaskException.RequestError, download.TaskException);

            // Confirmed again, the resumed run with false must complete with the whole, correct
            // content.
            second.Confirmed = true;
            RunToEnd(new DownloadViewModel(task, false));

            Assert.Equal(TaskStatus.Completed, task.TaskStatus);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(task.LocalPath));
        }

        [Fact]
        public void ADownloadWithoutSubFolderResumesWhereItIs()
        {
            string path;
            // The file name has no sub-folder, so the file lands directly in the download folder.
            DownloadTask task = DriveDownloadTask("plain-user", "plain.raw", out path);
            task.LocalPath = Path.Combine(ShareData.UserPropertiesShow.DownLoadFolder, "plain.raw");
            Directory.CreateDirectory(ShareData.UserPropertiesShow.DownLoadFolder);
            // The partial file holds exactly the first 65536 bytes of the true content, one whole
            // slice, and the path must stay where it is.
            File.WriteAllBytes(task.LocalPath + ".download", File.ReadAllBytes(path).Take(64 * 1024).ToArray());

            RunToEnd(new DownloadViewModel(task, false));

            Assert.Equal(TaskStatus.Completed, task.TaskStatus);
            Assert.Equal(Path.Combine(ShareData.UserPropertiesShow.DownLoadFolder, "plain.raw"), task.LocalPath);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(task.LocalPath));
        }

        [Fact]
        public void AnUploadTheStorageRefusesPartWayIsResumedFromItsSavedBreakpointWhenLoadedAgain()
        {
            Account account = SignIn("resume-user");
            string path = NewFile("video.mp4");
            UploadTask saved = SavedUploadTask(path, "folder-c");

            // The storage takes two slices, then refuses: the upload fails and keeps its breakpoint.
            Server.Drive.AcceptSlices = Server.Drive.StoredSlices + 2;
            var first = new UploadViewModel(saved);
            RunToEnd(first);
            Assert.Equal(TaskStatus.Error, saved.TaskStatus);
            Assert.Equal(TaskException.UploadFailed, first.TaskException);

            // Loaded again from the task table, it sends only the two slices left.
            Server.Drive.AcceptSlices = int.MaxValue;
            // The task is read back from the table, as a restart would load it, instead of reusing
            // the object in memory.
            UploadTask loaded = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM UploadTask", SaveManager.Instance.UploadTaskTrans)
                .Single(t => t.TransferId == saved.TransferId);
            Assert.Equal(TaskStatus.Error, loaded.TaskStatus);
            // The breakpoint is saved as JSON in OriginalFileLocalPath and counts the two accepted
            // slices.
            Assert.Equal(2, JsonConvert.DeserializeObject<DriveBreakpointInfo>(loaded.OriginalFileLocalPath).alreadyUploadSliceNum);
            int slicesBefore = Server.Drive.StoredSlices;
            var resumed = new UploadViewModel(loaded);
            RunToEnd(resumed);

            Assert.Equal(TaskStatus.Completed, loaded.TaskStatus);
            // Only 4 − 2 = 2 new slices reach the storage, so the slices already stored were not
            // sent again.
            Assert.Equal(2, Server.Drive.StoredSlices - slicesBefore);
            StoredDriveFile file = Server.Drive.GetFile(account.UserId, loaded.FileId);
            Assert.Equal(File.ReadAllBytes(path), StoredContent(file, path));
        }

        [Fact]
        public void AnUploadLargerThanTheSpaceLeftFailsWithSpaceNotEnoughBeforeAnythingIsSent()
        {
            Account account = SignIn("full-user");
            // The quota is one byte short: used space plus 204799, so the 204800-byte file does
            // not fit.
            account.Quota = account.UsedSpace + FileSize - 1;
            // uploadStart requests are counted before and after; equal counts show that the space
            // check stopped the upload before it was started on the server.
            int requests = Server.State.GetRequests().Count(r => r.EndsWith("/uploadStart"));
            var upload = new UploadViewModel(SavedUploadTask(NewFile("big.iso"), "folder-d"));

            RunToEnd(upload);

            Assert.Equal(TaskStatus.Error, upload.Task.TaskStatus);
            Assert.Equal(TaskException.SpaceNotEnough, upload.TaskException);
            Assert.Equal(requests, Server.State.GetRequests().Count(r => r.EndsWith("/uploadStart")));
        }

        [Fact]
        public void AFinishedTaskShowsInTheCompletedListAndClearingEmptiesIt()
        {
            // A finished record is written straight into the completed table, without running a
            // transfer.
            var finished = new TransferCompleteCloudTask
            {
                TransferId = Guid.NewGuid().ToString(),
                TaskType = TaskType.DriveCloudDiskDownload,
                FileName = "done.txt",
                TaskStatus = TaskStatus.Completed,
                StartTime = DateTime.Now.AddMinutes(-1),
                EndTime = DateTime.Now
            };
            Insert("TransferCompleteCloudTask", finished, SaveManager.Instance.TransferCompleteCloudTaskTrans);
            var list = new CompleteList();

            // Clearing the shown tasks reloads the first page from the table.
            list.Tasks.Clear();
            Assert.Contains(list.Tasks, t => t.Task.TransferId == finished.TransferId && t.IsSuccessed);

            // Answers every prompt with yes, so DeletePrompt goes on to clear the list without a
            // window.
            Action<ShowBoxEventArgs> confirm = e => e.CallbackAction(true);
            ShowBoxEventArgs.ShowBox += confirm;
            try
            {
                list.DeletePrompt(true);
            }
            finally
            {
                // Removed in finally, so no later test finds prompts confirmed on its behalf.
                ShowBoxEventArgs.ShowBox -= confirm;
            }

            // Clearing empties both the shown list and the table rows with this status.
            Assert.Empty(list.Tasks);
            Assert.Equal(0, SQLiteDBHelper.Instance.CountReaderAsync("SELECT count(*) FROM TransferCompleteCloudTask WHERE TaskStatus = 3").Result);
        }

        /// <summary>
        /// A test that runs only where EncryptHelper.GetEDCHSharedKey can run: its CNG ECDH is not
        /// implemented by Mono.
        /// </summary>
        private sealed class WindowsFactAttribute : FactAttribute
        {
            public WindowsFactAttribute()
            {
                // The Mono.Runtime type exists only on Mono, so the attribute skips the test there
                // and runs it elsewhere.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    Skip = "the key exchange needs CNG ECDH, which Mono does not implement";
                }
            }
        }

        /// <summary>
        /// The completed list with its prompt texts set directly instead of from the WPF resources.
        /// </summary>
        private class CompleteList : TransferTaskCompleteListViewModel
        {
            /// <summary>
            /// Only the clear-all text is set, and no WPF resource is loaded.
            /// </summary>
            protected override void SetPromptModel()
            {
                DeleteAllText = "clear all";
            }
        }
    }
}
