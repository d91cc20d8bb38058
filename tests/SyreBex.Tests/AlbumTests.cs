/*
 * Runs the gallery's album sync end to end against the in-process TestCloudServer. Each test gets
 * a new signed-in user and photo library, empties the four album tables, and puts in-memory
 * gallery and album objects on AppManager before calling SyncHelper.Sync. Tests add albums and
 * media through PhotoLibrary, sync, then read the result back from SQLite through LocalAlbums,
 * LocalFiles and LocalVersion. Download starts GalleryDownloadViewModel tasks and polls their
 * status until each finishes. All tests share the same global state (ShareData, AppManager,
 * SyncHelper and the SQLite tables), and the Collection attribute puts the class in one xUnit
 * collection, whose tests xUnit does not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudStub;
using SyreBex.Common.Enum;
using SyreBex.Gallery.ViewModel;
using SyreBex.Gallery.ViewModel.Sync;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Service;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.ViewModel;
using Xunit;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.Tests
{
    /// <summary>
    /// Album sync as the plug-in joins it: its SyncServiceOperationV2 drives the program's SyncHelper
    /// against the server's photo library, into the local Album, GalleryFile and AlbumLocalVersion tables.
    /// </summary>
    [Collection(TestCloudServer.Collection)]
    public class AlbumTests
    {
        private readonly PhotoLibrary library;

        public AlbumTests()
        {
            // A new user id per test gives each test its own photo library on the shared server,
            // so albums and media from other tests never show up; "N" formats the Guid as 32 hex
            // digits without dashes.
            string userId = "album-" + Guid.NewGuid().ToString("N");
            TestCloudServer.SignIn(userId);
            library = TestCloudServer.Server.GetPhotoLibrary(userId);
            // The SQLite database behind SQLiteDBHelper.Instance is shared by all tests, so these
            // four tables are emptied here; leftover rows would break the counts and Single calls
            // below.
            foreach (string table in new[] { "Album", "AlbumLocalOperation", "AlbumLocalVersion", "GalleryFile" })
            {
                SQLiteDBHelper.Instance.ExecuteNonQuery("DELETE FROM " + table);
            }
            ShareData.CloudPhotoVersion = "v2.0";
            // Sync writes into the app-wide gallery and album objects; these in-memory classes
            // give it somewhere to write without any window.
            AppManager.Instance.Gallery = new GalleryStandIn();
            AppManager.Instance.GalleryAlbums = new GalleryAlbumsStandIn();
            // Set globally before any Sync call, so every sync in these tests goes through
            // SyncServiceOperationV2.
            SyncHelper.SyncServiceOperation = new SyncServiceOperationV2();
        }

        [Fact]
        public async Task SyncPutsTheCloudAlbumsAndPhotosIntoTheLocalTables()
        {
            StoredAlbum trip = library.AddAlbum("Trip");
            StoredMedia beach = library.AddMedia(trip.Id, "beach.jpg");
            library.AddMedia(trip.Id, "hill.jpg");
            StoredAlbum home = library.AddAlbum("Home");
            library.AddMedia(home.Id, "cat.jpg");

            // Two albums holding three photos in all are expected to arrive as two Album rows and
            // three GalleryFile rows.
            await SyncHelper.Sync(SyncType.Gallery);

            // Both sides are sorted by name because the table order is not defined; Assert.Equal
            // then compares the sequences item by item.
            Assert.Equal(new[] { "Home", "Trip" }, LocalAlbums().Select(a => a.AlbumName).OrderBy(n => n));
            List<GalleryFile> files = LocalFiles();
            Assert.Equal(new[] { "beach.jpg", "cat.jpg", "hill.jpg" }, files.Select(f => f.FileName).OrderBy(n => n));
            GalleryFile beachFile = files.Single(f => f.UniqueId == beach.Id);
            Assert.Equal(trip.Id, beachFile.AlbumId);
            Assert.Equal(GalleryState.Normal, beachFile.GalleryState);
            // LocalVersion throws unless the table holds exactly one row.
            AlbumLocalVersion version = LocalVersion();
            Assert.Equal(3, version.LatestVersion);
            Assert.Equal(1, version.HasDownAll);
        }

        [Fact]
        public async Task AnAlbumCreatedThroughThePlugInAppearsOnTheServer()
        {
            // The leading and trailing spaces are expected to be trimmed: the server must end up
            // with "Party".
            var viewModel = new AddPhotoAlbumViewModel(false) { AlbumName = " Party " };
            bool? dialogResult = null;
            // The callback records how the dialog closed; it stays null if never called, and
            // Assert.True on a null bool? fails.
            viewModel.DialogeResultAction += result => dialogResult = result;

            // The album reaches the server only through the Sync that follows; afterwards no
            // AlbumLocalOperation row may be left.
            viewModel.ConfirmCommand.Execute(null);
            await SyncHelper.Sync(SyncType.Gallery);

            Assert.True(dialogResult);
            StoredAlbum created = library.GetAlbums().Single();
            // The album id the view model chose locally must be the id the server stores.
            Assert.Equal(viewModel.SelectedGalleryAlbum.AlbumId, created.Id);
            Assert.Equal("Party", created.AlbumName);
            Assert.Equal(created.Id, LocalAlbums().Single().AlbumId);
            Assert.Equal(0, await SQLiteDBHelper.Instance.CountReaderAsync("SELECT COUNT(*) FROM AlbumLocalOperation"));
        }

        [Fact]
        public async Task APhotoDeletedOnTheServerIsGoneLocallyAfterTheNextSync()
        {
            StoredAlbum album = library.AddAlbum("Trip");
            StoredMedia kept = library.AddMedia(album.Id, "kept.jpg");
            StoredMedia deleted = library.AddMedia(album.Id, "deleted.jpg");
            // The first sync fetches everything; the later Download sync must then remove the file
            // the server deleted.
            await SyncHelper.Sync(SyncType.Gallery);
            Assert.Equal(2, LocalFiles().Count);

            library.DeleteMedia(deleted.Id);
            await SyncHelper.Sync(SyncType.Download);

            Assert.Equal(new[] { kept.Id }, LocalFiles().Select(f => f.UniqueId));
            Assert.Equal(3, LocalVersion().LatestVersion);
        }

        [Fact]
        public async Task NothingIsFetchedAgainWhenTheVersionsMatch()
        {
            StoredAlbum album = library.AddAlbum("Trip");
            library.AddMedia(album.Id, "beach.jpg");
            await SyncHelper.Sync(SyncType.Gallery);
            // The request log grows across syncs, so the count taken here lets Skip(before) keep
            // only the second sync's requests.
            int before = TestCloudServer.Server.State.GetRequests().Count;

            await SyncHelper.Sync(SyncType.Download);

            List<string> requests = TestCloudServer.Server.State.GetRequests().Skip(before).ToList();
            // The lock is still taken, but with matching versions neither the album list nor the
            // change list is fetched.
            Assert.Contains("POST /cloudPhoto/v1/lock", requests);
            Assert.DoesNotContain("GET /cloudPhoto/v1/albums", requests);
            Assert.DoesNotContain("GET /cloudPhoto/v1/changes", requests);
            Assert.Single(LocalFiles());
        }

        [Fact]
        public void WhileAnotherDeviceHoldsTheLockNoLockIsGivenAndWritesAreRefused()
        {
            // Lock(null) takes the library's lock as another device would and returns its token.
            string otherDevice = library.Lock(null);
            var operation = new SyncServiceOperationV2();
            bool exit = true;

            // With exit set, GetLock gives up after one round while the other device holds the
            // lock.
            Assert.Null(operation.GetLock(ref exit));

            var album = new AlbumInfo { albumId = "a1", albumName = "Party", albumType = "0", createTime = 1700000000000 };
            // A write with a token that does not hold the lock fails with code 1, lists the album
            // in failList, and leaves the server without albums.
            UploadAlbumsResponse response = operation.UploadCreateAlbum(new List<AlbumInfo> { album }, "not-the-lock");
            Assert.Equal(1, response.code);
            Assert.Equal("a1", response.failList.Single().albumId);
            Assert.Empty(library.GetAlbums());
            // Lock(null) still giving null shows the other device's lock is held; GetLock did not
            // take it over.
            Assert.Null(library.Lock(null));
            library.Unlock(otherDevice);
        }

        [Fact]
        public void ALockTakenInTheLastRoundWhileTheVersionsFailIsReleasedAndNoneIsGiven()
        {
            library.VersionsUnavailable = true;
            // Set, the exit flag makes the first round the last.
            bool exit = true;

            Assert.Null(new SyncServiceOperationV2().GetLock(ref exit));

            // Had GetLock kept the lock it took, this Lock(null) would return null as in the test
            // above; getting a token shows it was released.
            string otherDevice = library.Lock(null);
            Assert.NotNull(otherDevice);
            library.Unlock(otherDevice);
        }

        [Fact]
        public void AMediaUpdateOrDeleteTheServerRefusesCarriesTheFileErrorCode()
        {
            string token = library.Lock(null);
            var operation = new SyncServiceOperationV2();

            // Both calls hold the lock, so the failures come from "gone", an id the library does
            // not have; FileInfo is spelled out because System.IO, also imported, has a FileInfo
            // too.
            UpdataFilesResponse updated = operation.UploadModifyFile(new List<SyreBex.Model.ServiceModel.FileInfo> { new SyreBex.Model.ServiceModel.FileInfo { uniqueId = "gone", fileName = "a.jpg" } }, token);
            OldUploadFilesResponse deleted = operation.UploadDeleteFile(new List<DeleteFile> { new DeleteFile { uniqueId = "gone" } }, token);

            // Not found: the file table passes the server's code on, where the album table gives its "4".
            Assert.Equal("31004909", updated.failList.Single().errCode);
            Assert.Equal("31004909", deleted.failList.Single().errCode);
            library.Unlock(token);
        }

        [Fact]
        public void AFileGivenARecycleAlbumReadsAsRecycledWhenItsChangeIsRaised()
        {
            var file = new GalleryFile();
            bool? seen = null;
            file.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(GalleryFile.IsRecycle))
                {
                    // The value is read inside the handler, so it is the one IsRecycle returns at
                    // the moment its change is raised; seen stays null if no change for IsRecycle
                    // is raised.
                    seen = file.IsRecycle;
                }
            };

            file.RecycleAlbumId = "default-album-3";

            Assert.True(seen);
        }

        [Fact]
        public async Task TwoPhotosOfAnAlbumDownloadByteForByteAsTheTransferListStartsThem()
        {
            StoredAlbum album = library.AddAlbum("Trip");
            var contents = new Dictionary<string, byte[]>();
            foreach (string name in new[] { "beach.jpg", "hill.jpg" })
            {
                // Each size adds the name's length, so the files differ: "beach.jpg" gives 102,409
                // bytes and "hill.jpg" 102,408.
                var content = new byte[100 * 1024 + name.Length];
                // The bytes are kept in contents for the comparison below, so the seed need not
                // give the same bytes in every run.
                new Random(name.GetHashCode()).NextBytes(content);
                contents.Add(library.AddMedia(album.Id, name, content).Id, content);
            }
            await SyncHelper.Sync(SyncType.Gallery);

            List<DownloadTask> downloads = await Download(LocalFiles());

            Assert.Equal(2, downloads.Count);
            foreach (DownloadTask download in downloads)
            {
                // Download names each file "Picture", a separator and the file name, and the local
                // file is expected under that subfolder of the download folder.
                Assert.Equal(Path.Combine(ShareData.UserPropertiesShow.DownLoadFolder, "Picture", Path.GetFileName(download.FileName)), download.LocalPath);
                Assert.Equal(contents[download.UniqueId], File.ReadAllBytes(download.LocalPath));
            }
        }

        [Fact]
        public void APictureTaskMadeWithoutItsGalleryFileKeepsTheAddressItHas()
        {
            // Built from the task alone, without a GalleryFile, so GetServerPath has only the
            // task's ServerPath to go by.
            var download = new GalleryDownloadViewModel(new DownloadTask
            {
                TaskType = TaskType.DownloadPic,
                TransferId = Guid.NewGuid().ToString(),
                AlbumId = "album-1",
                UniqueId = "photo-1",
                ServerPath = "http://127.0.0.1/photo-1.jpg"
            });

            bool ret;
            Assert.Equal("http://127.0.0.1/photo-1.jpg", download.GetServerPath(out ret));
            Assert.True(ret);
        }

        [Fact]
        public async Task APictureUploadedIntoAnAlbumIsListedBySyncAndDownloadsAsSent()
        {
            StoredAlbum album = library.AddAlbum("Trip");
            // The drive keys the key exchange hands out at sign-in (its ECDH needs CNG, which Mono lacks).
            List<StoredUserKey> keys = TestCloudServer.Server.KeysOf(ShareData.UserInfo.UserId).Keys.Where(k => k.DataType == 1).ToList();
            // Single throws unless the data-type-1 keys hold exactly one key of type 1 and one of
            // type 3.
            ShareData.UserInfo.G_SyncUserKey = keys.Single(k => k.KeyType == 1).Key;
            ShareData.UserInfo.G_SyncUserKey_Sefek = keys.Single(k => k.KeyType == 3).Key;
            ShareData.UserInfo.UserKeysInfo = new UserKeysInfoModel { keys = keys.Select(k => new EncryptedKeyModel { keyType = k.KeyType, keyUuid = k.KeyUuid }).ToList() };
            ShareData.UserInfo.G_HMAC_MK1_KEY = "hmac-" + ShareData.UserInfo.UserId;
            // A new temp subfolder keeps the file name sea.jpg while giving each run its own path.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "sea.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var content = new byte[150 * 1024];
            new Random(3).NextBytes(content);
            File.WriteAllBytes(path, content);

            // As an upload task of the album page does: the album id is the parent folder.
            TaskException exception;
            int isFastUpload = 0;
            string serverPath, uploadInfo, fileId;
            // The message argument is evaluated after UpLoad has returned and set exception, since
            // C# evaluates arguments left to right.
            Assert.True(new CloudDriveUpload().UpLoad(path, album.Id, content.Length, "sea.jpg", null, Guid.NewGuid().ToString(), null,
                out exception, ref isFastUpload, out serverPath, out uploadInfo, out fileId), exception.ToString());
            await SyncHelper.Sync(SyncType.Gallery);

            GalleryFile file = LocalFiles().Single();
            Assert.Equal("sea.jpg", file.FileName);
            Assert.Equal(album.Id, file.AlbumId);
            Assert.Equal(content, File.ReadAllBytes((await Download(new List<GalleryFile> { file })).Single().LocalPath));
        }

        [Fact]
        public async Task AnOfflinePhotoWhoseOriginalIsOnThisComputerIsCopiedFromIt()
        {
            var original = new byte[120 * 1024];
            new Random(5).NextBytes(original);
            StoredAlbum album = library.AddAlbum("Trip");
            library.AddMedia(album.Id, "dawn.jpg", original).Offline = true;
            await SyncHelper.Sync(SyncType.Gallery);
            GalleryFile file = LocalFiles().Single();
            // Download copies LocalPath and IsExistLocalFile into the task's OriginalFileLocalPath
            // and IsLocalFileDownload, so the task is told the original is on disk here.
            file.LocalPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(file.LocalPath, original);
            file.IsExistLocalFile = true;

            Assert.Equal(original, File.ReadAllBytes((await Download(new List<GalleryFile> { file })).Single().LocalPath));
        }

        /// <summary>
        /// Downloads the gallery files into a new download folder, each as the transfer list's StartDownloadTasks
        /// makes it a task (a picture download), and waits until each has completed.
        /// </summary>
        private static async Task<List<DownloadTask>> Download(List<GalleryFile> files)
        {
            // A new download folder per call keeps files from earlier calls out of the byte
            // comparisons.
            ShareData.UserPropertiesShow.DownLoadFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            TaskManager<DownloadTask>.Instance.Init(1);
            List<GalleryDownloadViewModel> downloads = files.Select(file => new GalleryDownloadViewModel(new DownloadTask
            {
                TaskType = TaskType.DownloadPic,
                TransferId = Guid.NewGuid().ToString(),
                FileName = ModuleType.Picture.ToString() + Path.DirectorySeparatorChar + file.FileName,
                StartTime = DateTime.Now,
                UniqueId = file.UniqueId,
                AlbumId = file.AlbumId,
                TotalLength = file.Size,
                FileId = file.FileId,
                OriginalFileLocalPath = file.LocalPath,
                IsLocalFileDownload = file.IsExistLocalFile
            }, true, file)).ToList();
            // All downloads are started before any is awaited, so they run at the same time.
            downloads.ForEach(download => download.StartToThreadPool());

            // One stopwatch for all downloads: the 60 seconds bound the whole wait, not each
            // download; status is polled every 20 ms.
            var watch = Stopwatch.StartNew();
            foreach (GalleryDownloadViewModel download in downloads)
            {
                while (download.Task.TaskStatus == TaskStatus.Waiting || download.Task.TaskStatus == TaskStatus.Running)
                {
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "the download did not end");
                    await Task.Delay(20);
                }
                // Any end other than Completed, such as a failure, fails the test here.
                Assert.Equal(TaskStatus.Completed, download.Task.TaskStatus);
            }
            return downloads.Select(download => download.Task).ToList();
        }

        private static List<Album> LocalAlbums()
        {
            return SQLiteDBHelper.Instance.ExecuteReaderList(AlbumTrans.SelectALL, SaveManager.Instance.AlbumTrans);
        }

        private static List<GalleryFile> LocalFiles()
        {
            return SQLiteDBHelper.Instance.ExecuteReaderList(GalleryFileTrans.SelectALL, new GalleryFileTrans());
        }

        private static AlbumLocalVersion LocalVersion()
        {
            return SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans).Single();
        }

        /// <summary>
        /// The gallery's files as the plug-in's view model holds them, without its view.
        /// </summary>
        private class GalleryStandIn : IGallery
        {
            /// <summary>
            /// Starts empty; GetOriginalSource hands out this one collection, so what is added
            /// through it stays for the rest of the test.
            /// </summary>
            private readonly ObservableCollectionWithLock<GalleryFile> files = new ObservableCollectionWithLock<GalleryFile>();

            public ObservableCollectionWithLock<GalleryFile> GetOriginalSource()
            {
                return files;
            }

            public void UpdateVideoPath(string uniqueId, string localPath)
            {
            }
        }

        private class GalleryAlbumsStandIn : IGalleryAlbums
        {
            /// <summary>
            /// A new empty dictionary on each call, so no album is ever found here and nothing
            /// added to it is kept.
            /// </summary>
            public Dictionary<string, Album> GetAlbums()
            {
                return new Dictionary<string, Album>();
            }

            public void OperateAlbumChangeLog(OperateType operateType)
            {
            }

            public void ListBoxFocus()
            {
            }
        }
    }
}
