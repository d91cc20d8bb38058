// The user's space as the server stores it: the used space is the account's own count (the drive adds
// each file it creates; a test may preset space of data this server keeps no files of) plus the album
// media in the photo library; and the space of each service for the cloud space window.
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CloudStub
{
    public partial class CloudServer
    {
        /// <summary>
        /// The client's CloudSpaceType numbers, the serviceType of queryUserSpace.
        /// </summary>
        private const int GalleryService = 2;
        private const int DriveService = 3;

        /// <summary>
        /// Bytes the user's stored data takes.
        /// </summary>
        public long UsedSpaceOf(Account account)
        {
            return account.UsedSpace + GetPhotoLibrary(account.UserId).GetMedia().Sum(m => m.Size);
        }

        /// <summary>
        /// Billing cmd queryUserSpace: the total, the used space and each service's files.
        /// </summary>
        private void QueryServiceSpace(HttpListenerContext context, Account account)
        {
            List<StoredDriveFile> files = Drive.GetFiles(account.UserId);
            List<StoredMedia> media = GetPhotoLibrary(account.UserId).GetMedia();
            Reply(context, 200, new
            {
                resultCode = 0,
                totalSpace = account.Quota.ToString(),
                usedSpace = UsedSpaceOf(account).ToString(),
                userSpace = new[]
                {
                    new { serviceType = DriveService, serviceSpace = files.Sum(f => f.Size).ToString(), serviceCNT = files.Count },
                    new { serviceType = GalleryService, serviceSpace = media.Sum(m => m.Size).ToString(), serviceCNT = media.Count }
                }
            });
        }
    }
}
