/*
 * Checks space accounting against the media and quotas the stub server stores, the order of the
 * cloud space window's items, the minimum-space check for uploads, and the route from a portal
 * call to the transfer manager. Accounts are changed directly on the server, and
 * UserSpaceManager.QuerySpace(true) is then expected to reflect the change in ShareData.
 * RecordingTransferManager replaces AppManager.Instance.TransferManager for one test and keeps
 * whatever DriveDownloadFilesAsync receives.
 */
using System.Collections.Generic;
using System.Linq;
using CloudStub;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Portal;
using SyreBex.Service.Static;
using SyreBex.ViewModel;
using Xunit;

namespace SyreBex.Tests
{
    [Collection(TestCloudServer.Collection)]
    public class SpaceTests
    {
        private static CloudServer Server
        {
            get { return TestCloudServer.Server; }
        }

        [Fact]
        public void TheQueriedSpaceFollowsWhatTheServerStores()
        {
            Account account = TestCloudServer.SignIn("space-follow-user");
            PhotoLibrary library = Server.GetPhotoLibrary(account.UserId);
            // Taken before the photo is added, so the check below holds whatever the account
            // already stores.
            SpaceReturn before = UserSpaceManager.QuerySpace(true);

            // Adding one photo to a new album is expected to raise used space by exactly the
            // photo's size.
            StoredMedia photo = library.AddMedia(library.AddAlbum("Trip").Id, "beach.jpg");
            SpaceReturn after = UserSpaceManager.QuerySpace(true);

            Assert.Equal(account.Quota, after.allSpace);
            Assert.Equal(before.usedSpace + photo.Size, after.usedSpace);
            Assert.Equal(after.usedSpace, ShareData.UsedSpace);
            Assert.Equal(after.usedSpace, ShareData.UserSpaceFromServer.usedSpace);
            // The cloud space window: each service's space; family first, then the larger, then the more numerous.
            List<CloudSpaceItem> items = UserSpaceManager.QuerySpaceItems();
            // Three items join the queried ones. A family item of size 1 still sorts first; a
            // notepad one byte larger than the photo sorts ahead of the gallery; a contact with
            // only a count sorts after the sized items. The cloud disk ends up last.
            items.Add(new CloudSpaceItem { Icon = CloudSpaceType.Family, Size = 1 });
            items.Add(new CloudSpaceItem { Icon = CloudSpaceType.Notepad, Size = photo.Size + 1 });
            items.Add(new CloudSpaceItem { Icon = CloudSpaceType.Contact, Number = "5" });
            items.Sort(new SpaceCompare());
            Assert.Equal(new[] { CloudSpaceType.Family, CloudSpaceType.Notepad, CloudSpaceType.Gallery, CloudSpaceType.Contact, CloudSpaceType.CloudDisk },
                items.Select(i => i.Icon).ToArray());
            // Index 2 is the gallery, which holds exactly the photo's size.
            Assert.Equal(photo.Size, items[2].Size);

            // Deleting the photo should bring used space back to the starting value.
            library.DeleteMedia(photo.Id);
            Assert.Equal(before.usedSpace, UserSpaceManager.QuerySpace(true).usedSpace);
        }

        [Fact]
        public void SpacesThatSortAlikeCompareEqual()
        {
            var compare = new SpaceCompare();
            // Two family items tie whatever their sizes, and items of different services tie when
            // their sizes, or their counts, are equal.
            Assert.Equal(0, compare.Compare(new CloudSpaceItem { Icon = CloudSpaceType.Family, Size = 1 }, new CloudSpaceItem { Icon = CloudSpaceType.Family, Size = 2 }));
            Assert.Equal(0, compare.Compare(new CloudSpaceItem { Icon = CloudSpaceType.Gallery, Size = 7 }, new CloudSpaceItem { Icon = CloudSpaceType.Notepad, Size = 7 }));
            Assert.Equal(0, compare.Compare(new CloudSpaceItem { Icon = CloudSpaceType.Contact, Number = "5" }, new CloudSpaceItem { Icon = CloudSpaceType.Notepad, Number = "5" }));
        }

        [Fact]
        public void AnUploadNeedsMoreThanTheMinimumSpaceLeft()
        {
            Account account = TestCloudServer.SignIn("space-min-user");
            account.UsedSpace = 1000;
            // Leaves exactly UploadMinSpace free. For example, with a minimum of M, used 1000 and
            // quota 1000+M leave M free, which is refused; one byte less used leaves M+1, which
            // passes.
            account.Quota = account.UsedSpace + ShareData.PcclientProperties.UploadMinSpace;

            Assert.False(TaskManager<UploadTask>.Instance.HasEnoughSpace());

            account.UsedSpace--;
            Assert.True(TaskManager<UploadTask>.Instance.HasEnoughSpace());
        }

        [Fact]
        public void APortalCallReachesItsBusinessClass()
        {
            ITransferManager saved = AppManager.Instance.TransferManager;
            int savedFolder = ShareData.UserPropertiesShow.IsDefaultDownLoadFolder;
            var transfers = new RecordingTransferManager();
            AppManager.Instance.TransferManager = transfers;
            // With a default download folder the user is not asked for one.
            ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = 1;
            try
            {
                // The portal names the business class DriveDownload and its method Download, with
                // the files as a JSON array string. The call is expected to reach
                // DriveDownloadFilesAsync with a List<DriveFile> parsed from that string.
                PortalCaller.Call(new PortalCallPCEventArgs("DriveDownload", "Download",
                    new object[] { "[{\"id\":\"file-1\",\"fileName\":\"a.txt\",\"mimeType\":\"text/plain\"}]" }));
            }
            finally
            {
                AppManager.Instance.TransferManager = saved;
                ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = savedFolder;
            }

            // IsType requires exactly List<DriveFile>, and Single requires exactly one file.
            DriveFile file = Assert.Single(Assert.IsType<List<DriveFile>>(transfers.Downloaded));
            Assert.Equal("file-1", file.id);
            Assert.Equal("a.txt", file.fileName);
        }

        /// <summary>
        /// Only DriveDownloadFilesAsync records anything; the other transfer actions do nothing.
        /// </summary>
        private class RecordingTransferManager : ITransferManager
        {
            /// <summary>
            /// Typed as object because DriveDownloadFilesAsync is generic; the test checks the
            /// actual type afterwards.
            /// </summary>
            public object Downloaded { get; private set; }

            public void AddDownloadTasks<T>(List<T> transferTask, TaskType taskType)
            {
            }

            public void DriveDownloadFilesAsync<T>(T data)
            {
                Downloaded = data;
            }

            public void RefreshDownLoadSize(long size, bool isTaskEmpty = false)
            {
            }

            public void UploadCloudDrive(int uploadType, string parentFolderId)
            {
            }

            public void DragDropUploadCloudDrive(string uploadserverpath)
            {
            }

            public void UploadCloudDisk(int uploadtype, string serverpath)
            {
            }

            public void CloudDiskDragDrop(string serverpath)
            {
            }

            public void UploadGallery(string albumId)
            {
            }

            public void SelectGalleryUploadFiles()
            {
            }

            public void GetSelectAlbumId(string albumId)
            {
            }
        }
    }
}
