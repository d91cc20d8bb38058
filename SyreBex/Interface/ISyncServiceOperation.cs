/*
 * The calls album sync makes to the cloud. They read the version, albums and changed files, take,
 * keep and release a lock, and upload album and file changes under the lock's token.
 */
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using System.Collections.Generic;

namespace SyreBex.Interface
{
    /// <summary>
    /// 相册端云同步对云端的操作，每个云相册版本各有一个实现
    /// </summary>
    public interface ISyncServiceOperation
    {
        /// <summary>
        /// 是否处于服务端限流中
        /// </summary>
        bool IsLimiting();

        int GetAlbumLimit();

        int GetFileLimit();

        QueryVersionResponse GetCloudVersion();

        List<AlbumInfo> GetCloudAlbums();

        /// <summary>
        /// The cursor and the change list are passed by ref, so the implementation can update both
        /// for the caller.
        /// </summary>
        bool GetCloudIncrementFiles(long lastVersion, string[] albums, ref string cursor, ref List<FileInfo> changeFiles);

        /// <summary>
        /// exit is passed by ref, so the implementation can set it for the caller.
        /// </summary>
        GetLockResponse GetLock(ref bool exit);

        KeepLockResponse KeepLock(string token);

        ReleaseLockResponse ReleaseLock(string token);

        UploadAlbumsResponse UploadCreateAlbum(List<AlbumInfo> createdAlbums, string token);

        UploadAlbumsResponse UploadDeleteAlbum(string[] deletedAlbums, string token);

        UploadAlbumsResponse UploadModifyAlbum(List<AlbumInfo> modifydAlbums, string token);

        OldUploadFilesResponse UploadDeleteFile(List<DeleteFile> deleteFiles, string token);

        UpdataFilesResponse UploadModifyFile(List<FileInfo> changedFiles, string token);
    }
}
