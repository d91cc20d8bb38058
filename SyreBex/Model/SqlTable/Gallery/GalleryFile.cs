/*
 * Holds the bindable state of one gallery item: ids, timestamps, sync and recycle status,
 * selection flags, file type and local paths. Most setters go through SetProperty from
 * BindableBase, while some members are plain fields or auto-properties that bypass it. Several
 * values derive from others. RecycleAlbumId sets IsRecycle, GalleryState recomputes SyncState from
 * IsDeleted and FileId, FileType keeps SavedFileType in step, and DateText is computed once from
 * CreateTime. Setters for AlbumId and IsRecycle clear IsSelected. Some setters hold _objectlock
 * while they write a value and its derived flags.
 */
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using SyreBex.Common;
using SyreBex.Common.Mvvm;
using SyreBex.Common.Enum;

namespace SyreBex.Model.SqlTable.Gallery
{
    public class GalleryFile : BindableBase
    {

        /// <summary>
        /// Guards the setters of RecycleAlbumId, GalleryState, AlbumId and IsFavorite; none of the
        /// getters take it.
        /// </summary>
        private readonly object _objectlock = new object();
        private bool isRecycle;
        //设置属性
        public bool IsRecycle
        {
            // The getter recomputes the value from RecycleAlbumId on every read, so a value
            // assigned through the setter lasts only until the next get.
            get
            {
                isRecycle = !string.IsNullOrEmpty(RecycleAlbumId);
                return isRecycle;
            }
            set
            {
                SetProperty(ref isRecycle, value);
                // Clearing IsSelected here means any change of recycle state, including the one
                // RecycleAlbumId triggers, also drops the item's selection.
                IsSelected = false;
            }
        }

        /// <summary>
        /// 0:日  1:月 2:资源
        /// </summary>
        private GalleryItemType galleryItemType = GalleryItemType.GardenDetail;
        /// <summary>
        /// A plain property that does not go through SetProperty. It starts as
        /// GalleryItemType.GardenDetail.
        /// </summary>
        public GalleryItemType GalleryItemType
        {
            get { return galleryItemType; }
            set { galleryItemType = value; }
        }

        private bool isTotalSelected;
        public bool IsTotalSelected
        {
            get
            {
                return isTotalSelected;
            }
            set
            {
                SetProperty(ref isTotalSelected, value);
            }
        }

        private bool isToDragBeforeSelect;
        public bool IsToDragBeforeSelect
        {
            get
            {
                return isToDragBeforeSelect;
            }
            set
            {
                SetProperty(ref isToDragBeforeSelect, value);
            }
        }
        private  int dateText;
        public int DateText
        {
            get
            {
                // Zero means not yet computed, so the value is derived from CreateTime through
                // TimeHelper.GetDateText on first read and cached. A later change to CreateTime
                // does not refresh it unless DateText is first set back to 0.
                if (dateText == 0)
                {
                    dateText = TimeHelper.GetDateText(CreateTime);
                    // When the computed value is 19700101, CreateTime is reset to 0 while dateText
                    // keeps 19700101, so later reads return the cached value without running this
                    // branch again.
                    if (dateText == 19700101)
                    {
                        CreateTime = 0;
                    }
                }
                return dateText;
            }
            set
            {
                SetProperty(ref dateText, value);
            }
        }
        /// <summary>
        /// Used only by ServerAlbumId and kept separate from _objectlock, so that property never
        /// waits on the other locked setters.
        /// </summary>
        private object _locker = new object();



        private List<GalleryFile> continuousItemList;
        public List<GalleryFile> ContinuousItemList
        {
            get { return continuousItemList; }
            set { continuousItemList = value; }
        }

        private bool _isExistLocalFile;
        public bool IsExistLocalFile
        {
            get
            {
                return _isExistLocalFile;
            }
            set
            {
                SetProperty(ref _isExistLocalFile, value);
            }
        }

        public string ThumbnailUrl
        {
            get;
            set;
        }

        private bool _syncState;
        public bool SyncState
        {
            get { return _syncState; }
            set { SetProperty(ref _syncState, value); }
        }

        private string uniqueId;
        public string UniqueId
        {
            get { return uniqueId; }
            set { SetProperty(ref uniqueId, value); }
        }

        public string FileId
        {
            get;
            set;
        }

        public string VideoThumbId
        {
            get;
            set;
        }

        public string Hash
        {
            get;
            set;
        }

        private long createTime;

        public long CreateTime
        {
            get { return createTime; }
            set { SetProperty(ref createTime, value); }
        }

        private long firstUpdateTime;

        public long FirstUpdateTime
        {
            get { return firstUpdateTime; }
            set { SetProperty(ref firstUpdateTime, value); }
        }

        public string ThumbFileId
        {
            get;
            set;
        }

        public string LcdFileId
        {
            get;
            set;
        }

        public long Size
        {
            get;
            set;
        }

        private string recycleAlbumId;
        /// <summary>
        /// 与回收站关联的 相册id
        /// </summary>
        public string RecycleAlbumId
        {
            get { return recycleAlbumId; }
            set
            {
                // Holds _objectlock while setting both values. A null or empty id makes IsRecycle
                // false and any other id makes it true, and the IsRecycle setter then clears
                // IsSelected.
                lock (_objectlock)
                {
                    SetProperty(ref recycleAlbumId, value);
                    IsRecycle = !string.IsNullOrEmpty(value);
                }
            }
        }

        private long recycletime;

        public long RecycleTime
        {
            get { return recycletime; }
            set { SetProperty(ref recycletime, value); }
        }

        private string _guid;
        public string Guid
        {
            get { return _guid; }
            set { SetProperty(ref _guid, value); }
        }

        private string expand;
        public string Expand
        {
            get { return expand; }
            set { expand = value; }
        }

        /// <summary>
        /// 文件状态 
        /// 未上传，已上传，或者远端有的标记
        /// </summary>
        private GalleryState galleryState;
        /// <summary>
        /// 文件状态
        /// 还有设置一个标记:文件是否同步完成 -- 决定是否显示云图标
        /// </summary>
        public GalleryState GalleryState
        {
            get { return galleryState; }
            set
            {
                lock (_objectlock)
                {
                    SetProperty(ref galleryState, value);
                    // IsDeleted is read at the moment the state is set. Setting IsDeleted or
                    // FileId afterwards does not recompute SyncState until GalleryState is
                    // assigned again.
                    if (IsDeleted)
                    {
                        SyncState = false;
                    }
                    else
                    {
                        // Because && binds tighter than ||, this is Synchronously or (Uploading
                        // and empty FileId). For example, Uploading with FileId null gives true,
                        // while Uploading with a FileId gives false.
                        SyncState = GalleryState.Equals(GalleryState.Synchronously)
                        || GalleryState.Equals(GalleryState.Uploading) && string.IsNullOrEmpty(FileId);
                    }
                }
            }
        }

        private bool _isLocalUpload;
        /// <summary>
        /// 是否是本地上传
        /// </summary>
        public bool IsLocalUpload
        {
            get { return _isLocalUpload; }
            set { SetProperty(ref _isLocalUpload, value); }
        }

        private long _localUploadTime;
        /// <summary>
        /// 本地上传时间
        /// </summary>
        public long LocalUploadTime
        {
            get { return _localUploadTime; }
            set { SetProperty(ref _localUploadTime, value); }
        }

        /// <summary>
        /// 本地相册ID，本地相册的时候用这个字段
        /// </summary>
        public string OriginalAlbumId
        {
            get;
            set;
        }
        private string _serverAlbumId;
        /// <summary>
        /// 转换为服务器相册ID
        /// </summary>
        public string ServerAlbumId
        {
            get
            {
                // The getter takes the same lock as the setter, so a read waits for a write that
                // is in progress.
                lock (_locker)
                {
                    return _serverAlbumId;
                }
            }
            set
            {
                lock (_locker)
                {
                    SetProperty(ref _serverAlbumId, value);
                }
            }
        }

        public int Offset
        {
            get;
            set;
        }

        private string localPath;
        /// <summary>
        /// 本地文件存储路径
        /// </summary>
        public string LocalPath
        {
            get { return localPath; }
            set { SetProperty(ref localPath, value); }
        }

        public long OperateTime
        {
            get;
            set;
        }

        public string CoverUniqueId
        {
            get;
            set;
        }

        public ContinuousShootingType ContinuousType
        {
            get;
            set;
        }

        public string ContinuousName
        {
            get;
            set;
        }

        public bool IsDeleted
        {
            get;
            set;
        }

        private string filename;
        public string FileName
        {
            get { return filename; }
            set { SetProperty(ref filename, value); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                SetProperty(ref isSelected, value);
            }
        }

        private string albumId;
        public string AlbumId
        {
            get { return albumId; }
            set
            {
                lock (_objectlock)
                {
                    // Holds _objectlock; a change of album also clears IsSelected.
                    SetProperty(ref albumId, value);
                    IsSelected = false;
                }

            }
        }

        private bool isFavorite;
        public bool IsFavorite
        {
            get { return isFavorite; }
            set
            {
                lock (_objectlock)
                {
                    SetProperty(ref isFavorite, value);
                }
            }
        }

        private FileType fileType;
        public FileType FileType
        {
            get
            {
                // When the stored type is OriginalFile, it is replaced by SavedFileType and
                // written straight to the field without SetProperty. For example, OriginalFile
                // stored with SavedFileType set to Image reads as Image from then on.
                if (fileType.Equals(FileType.OriginalFile))
                {
                    fileType = SavedFileType;
                }
                return fileType;
            }
            set
            {
                SetProperty(ref fileType, value);
                // Gif is recorded in SavedFileType as Image, while FileType itself keeps Gif. Any
                // other type is copied to SavedFileType unchanged.
                if (fileType.Equals(FileType.Gif))
                {
                    SavedFileType = FileType.Image;
                }
                else
                {
                    SavedFileType = fileType;
                }
            }
        }
        private FileType savedFileType;
        public FileType SavedFileType
        {
            get { return savedFileType; }
            set { SetProperty(ref savedFileType, value); }
        }

        public string CheckSumn
        {
            get;
            set;
        }

        private DateTime sdsmtime;
        public DateTime Sdsmtime
        {
            get { return sdsmtime; }
            // A plain field; unlike most members, a change here does not go through SetProperty.
            set { sdsmtime = value; }
        }

        private string videoDownloadLocalPath;
        public string VideoDownloadLocalPath
        {
            get { return videoDownloadLocalPath; }
            set { SetProperty(ref videoDownloadLocalPath, value); }
        }

        private string pictureMetadata;
        public string PictureMetadata
        {
            get { return pictureMetadata; }
            set { SetProperty(ref pictureMetadata, value); }
        }

        private string videoMetadata;
        public string VideoMetadata
        {
            get { return videoMetadata; }
            set { SetProperty(ref videoMetadata, value); }
        }

    }
}
