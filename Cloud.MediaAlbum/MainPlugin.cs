/*
 * Before the media album module opens, this code decides how gallery data should be synchronized
 * and stores that choice in _syncMode. EnterModuleHandle runs CacheAlbumData on a worker task.
 * That method adds columns missing from the AlbumLocalVersion and GalleryFile tables and
 * reconciles the stored cloud photo version with the one the cloud reports. It then compares the
 * stored and cloud latest versions to pick a mode, and FullDownV2 seeds a fresh version row on the
 * non-v1.0 path. GetMainControl then builds the Gallery lazily with that mode, Loaded starts a
 * sync or a local-file refresh based on it, and Dispose tears the gallery down and resets the
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows.Controls;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.ServiceModel.CloudPhotoV2;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.MediaAlbum
{
    using Gallery = SyreBex.Gallery.Gallery;

    public class MainPlugin : PluginBase
    {
        /// <summary>
        /// Mode chosen by CacheAlbumData and handed to the Gallery. It starts at SyncData because
        /// CacheAlbumData leaves it untouched when a version row exists with HasDownAll = 1, so
        /// that case keeps this default. None means no control can be shown.
        /// </summary>
        private SyncMode _syncMode = SyncMode.SyncData;
        /// <summary>
        /// Created on the first GetMainControl call and reused until Dispose; Loaded reads it, so
        /// GetMainControl must run before Loaded.
        /// </summary>
        private Gallery _gallery;

        public MainPlugin()
        {
        }

        public override void Dispose()
        {
            // The mode is reset only when a gallery exists; otherwise _syncMode keeps whatever the
            // last CacheAlbumData call chose.
            if (_gallery != null)
            {
                _gallery.DisposeGalleryUserControl();
                _gallery = null;
                // Restoring the default matters because a later CacheAlbumData run may not assign
                // a mode at all (stored row already fully downloaded), and the previous session's
                // mode would otherwise carry over.
                _syncMode = SyncMode.SyncData;
            }
        }

        public override async Task<bool> EnterModuleHandle()
        {
            // True means a mode other than None was chosen; false also comes back when
            // CacheAlbumData caught an exception.
            return await CacheAlbumData();
        }

        public override Control GetMainControl()
        {
            // None is set when no version row exists and the cloud version query fails, so the
            // module then has no control to show.
            if (_syncMode == SyncMode.None)
            {
                return null;
            }

            if (_gallery == null)
            {
                // The mode is passed at construction, so changing _syncMode afterwards does not
                // affect a gallery that already exists.
                _gallery = new Gallery(_syncMode);
            }

            return _gallery;
        }

        public override ModuleType GetModuleType()
        {
            return ModuleType.MediaAlbum;
        }

        public override void Loaded()
        {
            // Both modes that include downloading data start a gallery sync; SyncChangeAndData can
            // also reach the second branch below.
            if (this._syncMode == SyncMode.SyncData || this._syncMode == SyncMode.SyncChangeAndData) //下载
            {
                Console.WriteLine("触发打开图库");
                SyncHelper.Sync(SyncType.Gallery);
            }

            // This runs only on a first download and when the mode is not SyncData; it reads
            // _gallery, which must already have been built by GetMainControl.
            if (ShareData.IsFirstDown && this._syncMode != SyncMode.SyncData) //下载
            {
                // The task is not awaited, so Loaded returns at once and any exception from the
                // refresh stays inside the task.
                Task.Run(async () =>
                    {
                        await _gallery._viewModel.GalleryUserControlViewModel.UpdataLocalFiles();
                    }
                );
            }
        }

        /// <summary>
        /// All database and cloud calls run on a thread pool task so the caller is not blocked; the
        /// result is false on any exception or when the mode ends as None.
        /// </summary>
        private async Task<bool> CacheAlbumData()
        {
            return await Task.Run(async () =>
             {
                 try
                 {
                     DataTable dt = SQLiteDBHelper.Instance.ExecuteDataTable("PRAGMA table_info([AlbumLocalVersion]);");
                     if (dt != null)
                     {
                         bool isExistCloudPhotoVersionName = false;
                         foreach (DataRow dr in dt.Rows)
                         {
                             string name = dr["name"].ToString();
                             if ( "CloudPhotoVersion".Equals(name))
                             {
                                 isExistCloudPhotoVersionName = true;
                                 break;
                             }
                         }
                         // The column is added only when absent, because SQLite rejects adding a
                         // column that already exists; this keeps the step repeatable on every
                         // entry.
                         if (!isExistCloudPhotoVersionName)
                         {
                             SQLiteDBHelper.Instance.ExecuteNonQuery("alter table AlbumLocalVersion add column CloudPhotoVersion varchar;");
                         }
                         // The same rows are scanned again; the ALTER above is not reflected in
                         // dt, which is fine because it adds a different column.
                         bool isFileCursorName = false;
                         foreach (DataRow dr in dt.Rows)
                         {
                             string name = dr["name"].ToString();
                             if ("FileCursor".Equals(name))
                             {
                                 isFileCursorName = true;
                                 break;
                             }
                         }
                         if (!isFileCursorName)
                         {
                             SQLiteDBHelper.Instance.ExecuteNonQuery("alter table AlbumLocalVersion add column FileCursor varchar;");
                         }
                     }
                     dt = null;

                     // Same column check and upgrade for GalleryFile, which needs the picture and
                     // video metadata columns.
                     dt = SQLiteDBHelper.Instance.ExecuteDataTable("PRAGMA table_info([GalleryFile]);");
                     if (dt != null)
                     {
                         bool isExistPictureMetadataName = false;
                         foreach (DataRow dr in dt.Rows)
                         {
                             string name = dr["name"].ToString();
                             if ("PictureMetadata".Equals(name))
                             {
                                 isExistPictureMetadataName = true;
                                 break;
                             }
                         }
                         if (!isExistPictureMetadataName)
                         {
                             SQLiteDBHelper.Instance.ExecuteNonQuery("alter table GalleryFile add column PictureMetadata varchar;");
                         }

                         bool isExistVideoMetadataName = false;
                         foreach (DataRow dr in dt.Rows)
                         {
                             string name = dr["name"].ToString();
                             if ("VideoMetadata".Equals(name))
                             {
                                 isExistVideoMetadataName = true;
                                 break;
                             }
                         }
                         if (!isExistVideoMetadataName)
                         {
                             SQLiteDBHelper.Instance.ExecuteNonQuery("alter table GalleryFile add column VideoMetadata varchar;");
                         }
                     }

                     // The cloud status is kept as a string and compared below against "v1.0" and
                     // "v2.0".
                     ShareData.CloudPhotoVersion = CloudPhotoV2Helper.Instance.GetCutStatus().ToString();
                     LogHelper.WriteTraceLog("CloudPhoto UserStatus " + ShareData.CloudPhotoVersion);
                     List<AlbumLocalVersion> versions;
                     AlbumLocalVersion dbVersion;
                     string dbCloudPhotoVersion;
                     // The loop runs at most twice. For example, with stored "v1.0" and cloud
                     // "v2.0", the first pass wipes the local tables. The second pass then finds
                     // no row and reseeds through FullDownV2 before returning.
                     while (true)
                     {
                         versions = await SQLiteDBHelper.Instance.ExecuteReaderListAsync<AlbumLocalVersion>("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
                         // An empty table means either a first run or a wipe on the previous pass,
                         // so a new version row is seeded from the cloud and the method returns
                         // here.
                         if (versions == null || versions.Count <= 0 || versions[0] == null)
                         {
                             if ("v1.0".Equals(ShareData.CloudPhotoVersion))
                             {
                                 // On the v1.0 path, a null response or a nonzero code leaves the
                                 // mode at None, so the method returns false.
                                 QueryVersionResponse cloudVersion = LockOperation.GetVersion();
                                 if (cloudVersion == null || cloudVersion.code != 0)
                                 {
                                     _syncMode = SyncMode.None;
                                     return _syncMode != SyncMode.None;
                                 }

                                 // Fields not set here (FileCursor, BriefingTime, RecyCursor,
                                 // Cursor, and HasDownAll and UpdateTime unless latestVersion is
                                 // 0) keep their defaults when written below.
                                 AlbumLocalVersion albumLocalVersion = new AlbumLocalVersion
                                 {
                                     AlbumVersion = cloudVersion.albumVersion,
                                     AlbumListVersion = cloudVersion.albumListVersion,
                                     LatestVersion = cloudVersion.latestVersion,
                                     ClearVersion = cloudVersion.clearVersion,
                                     SyncToken = cloudVersion.synctoken,
                                     TempVersion = -1,
                                     CloudPhotoVersion = ShareData.CloudPhotoVersion,
                                 };

                                 // When the cloud latest version is 0, the row is marked fully
                                 // downloaded and stamped with the current time.
                                 if (cloudVersion.latestVersion == 0)
                                 {
                                     albumLocalVersion.HasDownAll = 1;
                                     albumLocalVersion.UpdateTime = TimeHelper.GetTimeStamp(DateTime.Now);
                                 }

                                 // GalleryFile cleanup runs before the version row is replaced:
                                 // rows with a nonzero Offset and GalleryState 0 are dropped, then
                                 // every remaining Offset is zeroed.
                                 SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                                 SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                                 await SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");
                                 // The old row is deleted first and this insert is awaited within
                                 // AlbumLocalVersionTrans, so the table holds the single freshly
                                 // seeded row when the mode is returned.
                                 await SQLiteDBHelper.Instance.FastExecuteItemAsync("INSERT OR REPLACE INTO AlbumLocalVersion (\r\n                                            FileCursor,\r\n                                            CloudPhotoVersion,\r\n                                            SyncToken,\r\n                                            BriefingTime,\r\n                                            RecyCursor,\r\n                                            Cursor,\r\n                                            TempVersion,\r\n                                            HasDownAll,\r\n                                            UpdateTime,\r\n                                            ClearVersion,\r\n                                            LatestVersion,\r\n                                            AlbumListVersion,\r\n                                            AlbumVersion\r\n                                            )\r\n                                            VALUES (\r\n                                                @FileCursor,\r\n                                                @CloudPhotoVersion,\r\n                                                @SyncToken,\r\n                                                @BriefingTime,\r\n                                                @RecyCursor,\r\n                                                @Cursor,\r\n                                                @TempVersion,\r\n                                                @HasDownAll,\r\n                                                @UpdateTime,\r\n                                                @ClearVersion,\r\n                                                @LatestVersion,\r\n                                                @AlbumListVersion,\r\n                                                @AlbumVersion\r\n                                            );", albumLocalVersion, SaveManager.Instance.AlbumLocalVersionTrans);
                                 _syncMode = SyncMode.SyncChangeLocal;
                                 return _syncMode != SyncMode.None;
                             }
                             else
                             {
                                 // Any cloud version other than "v1.0" goes through FullDownV2,
                                 // which sets _syncMode itself (None when the cloud versions can't
                                 // be fetched).
                                 FullDownV2();
                                 return _syncMode != SyncMode.None;
                             }
         
                         }

                         dbVersion = versions[0];
                         dbCloudPhotoVersion = dbVersion.CloudPhotoVersion;
                         // Rows written before the CloudPhotoVersion column existed have it empty.
                         // They are treated as v1.0, and that value is saved so later runs read it
                         // directly.
                         if (string.IsNullOrEmpty(dbCloudPhotoVersion))
                         {
                             dbCloudPhotoVersion = "v1.0";
                             SQLiteDBHelper.Instance.ExecuteNonQuery(
                                 $"UPDATE AlbumLocalVersion SET CloudPhotoVersion = '{dbCloudPhotoVersion}';");
                         }
                         // When the stored and cloud versions match, local data is kept and the
                         // row is evaluated below.
                         if (dbCloudPhotoVersion.Equals(ShareData.CloudPhotoVersion))
                         {
                             break;
                         }

                         // Only a stored v1.0 that differs from the cloud wipes local gallery,
                         // album and version data, and the loop then reseeds. Any other mismatch,
                         // such as stored v2.0 with cloud v1.0, keeps the data and leaves the
                         // loop.
                         if ("v1.0".Equals(dbCloudPhotoVersion))
                         {
                             SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where GalleryState = 0;");
                             SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                             SQLiteDBHelper.Instance.ExecuteNonQuery("DELETE FROM AlbumLocalVersion");
                             SQLiteDBHelper.Instance.ExecuteNonQuery("DELETE FROM Album");
                             LogHelper.WriteSyncLog("CloudPhotoVersion has change v1.0 to v2.0");
                         }
                         else
                         {
                             break;
                         }
                     }

                     // A database already on v2.0 stays on the v2.0 path even if the cloud
                     // reported another value, because this overrides the shared version.
                     if ("v2.0".Equals(dbCloudPhotoVersion))
                     {
                         ShareData.CloudPhotoVersion = dbCloudPhotoVersion;
                     }

                     // This checks the row read inside the loop; when HasDownAll is 1 nothing
                     // below runs, and _syncMode keeps its current value.
                     if (versions?[0] != null && versions[0].HasDownAll != 1)
                     {
                         if ("v1.0".Equals(ShareData.CloudPhotoVersion))
                         {
                             QueryVersionResponse cloudVersion = LockOperation.GetVersion();
                             if (cloudVersion != null && cloudVersion.code == 0)
                             {
                                 // On v1.0 the versions are compared numerically, and only a
                                 // strictly newer cloud version leads to the count check.
                                 if (cloudVersion.latestVersion > versions[0].LatestVersion)
                                 {
                                     var minnum = BriefingHelper.Instance.GetMinNum();
                                     int? galleryOffset = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Max(Offset) FROM GalleryFile;");
                                     int? galleryMin = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Min(Offset) FROM GalleryFile;");
                                     // galleryMin is clamped to at most 0. For example, max offset
                                     // 500 with min 20 gives 500 + 0 = 500, while a min of -30
                                     // gives 470.
                                     if (galleryMin > 0)
                                     {
                                         galleryMin = 0;
                                     }

                                     // If minnum is 600 against a total of 500, local offsets are
                                     // reset and SyncChangeLocal is chosen; a minnum of 400
                                     // chooses CloseCache. A null count makes the lifted
                                     // comparison false, which also gives CloseCache.
                                     if (minnum > galleryOffset + galleryMin)
                                     {
                                         SQLiteDBHelper.Instance.ExecuteNonQuery(
                                             "Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                                         SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                                         // The stored latest version is moved to the cloud value
                                         // and UpdateTime is set to 0.
                                         SQLiteDBHelper.Instance.ExecuteNonQuery(
                                             $"UPDATE AlbumLocalVersion SET LatestVersion = {cloudVersion.latestVersion}, UpdateTime = {0}");
                                         _syncMode = SyncMode.SyncChangeLocal;
                                     }
                                     else
                                     {
                                         _syncMode = SyncMode.CloseCache;

                                     }
                                 }
                                 else
                                 {
                                     // The cloud is not newer than the stored version, so changes
                                     // and data are both synced.
                                     _syncMode = SyncMode.SyncChangeAndData;
                                 }
                             }
                             else
                             {
                                 // A failed or nonzero cloud response falls back to
                                 // SyncChangeAndData rather than None.
                                 _syncMode = SyncMode.SyncChangeAndData;
                             }
                         }
                         else
                         {
                             // On v2.0 the versions are compared as strings, so any difference,
                             // not only a newer cloud value, leads to the count check. For
                             // example, "120" equals stored 120 and skips it.
                             CloudVersion cloudVersion = CloudPhotoV2Helper.Instance.GetAllVersion();
                             if (cloudVersion != null)
                             {
                                 if (cloudVersion.latestVersion != versions[0].LatestVersion.ToString())
                                 {
                                     var minnum = BriefingHelper.Instance.GetMinNum();
                                     int? galleryFileCount = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT count(*) FROM GalleryFile;");
                                     // Here minnum is compared with the total GalleryFile row
                                     // count rather than offsets; a null count makes the
                                     // comparison false, which selects CloseCache.
                                     if (minnum > galleryFileCount)
                                     {
                                         long latestVersion;
                                         // TryParse leaves latestVersion at 0 when the cloud
                                         // string is not a number, so 0 is what gets stored then.
                                         long.TryParse(cloudVersion.latestVersion, out latestVersion);
                                         SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                                         SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                                         SQLiteDBHelper.Instance.ExecuteNonQuery($"UPDATE AlbumLocalVersion SET LatestVersion = {latestVersion}, UpdateTime = {0}");
                                         _syncMode = SyncMode.SyncChangeLocal;
                                     }
                                     else
                                     {
                                         _syncMode = SyncMode.CloseCache;

                                     }
                                 }
                                 else
                                 {
                                     _syncMode = SyncMode.SyncChangeAndData;
                                 }
                             }
                             else
                             {
                                 _syncMode = SyncMode.SyncChangeAndData;
                             }
                         }
                     }

                     return _syncMode != SyncMode.None;
                 }
                 catch (Exception ex)
                 {
                     // The exception is logged and false is returned; _syncMode keeps whatever
                     // value it had reached before the throw.
                     LogHelper.WriteErrorLog(ex);
                 }
                 return false;
             });
        }

        /// <summary>
        /// This is synchronous and blocks on the async database calls with Wait; it is called from
        /// inside CacheAlbumData's worker task. long.Parse throws on a non-numeric latestVersion,
        /// and the catch in CacheAlbumData then logs the error and returns false.
        /// </summary>
        private void FullDownV2()
        {
            CloudVersion cloudVersion = CloudPhotoV2Helper.Instance.GetAllVersion(true);
            if (cloudVersion == null)
            {
                _syncMode = SyncMode.None;
                return;
            }
            AlbumLocalVersion albumLocalVersion = new AlbumLocalVersion
            {
                AlbumVersion = cloudVersion.albumVersion,
                AlbumListVersion = cloudVersion.albumListVersion,
                LatestVersion = long.Parse(cloudVersion.latestVersion),
                ClearVersion = cloudVersion.clearVersion,
                SyncToken = null,
                TempVersion = -1,
                CloudPhotoVersion = ShareData.CloudPhotoVersion,
            };

            // The cloud latest version is a string here, so it is compared with "0" rather than
            // the number 0.
            if (cloudVersion.latestVersion == "0")
            {
                albumLocalVersion.HasDownAll = 1;
                albumLocalVersion.UpdateTime = TimeHelper.GetTimeStamp(DateTime.Now);
            }

            SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
            SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
            // Waiting makes the delete finish before the insert, so the table ends with only the
            // new row.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion").Wait();
            SQLiteDBHelper.Instance.FastExecuteItemAsync("INSERT OR REPLACE INTO AlbumLocalVersion (\r\n                                            FileCursor,\r\n                                            CloudPhotoVersion,\r\n                                            SyncToken,\r\n                                            BriefingTime,\r\n                                            RecyCursor,\r\n                                            Cursor,\r\n                                            TempVersion,\r\n                                            HasDownAll,\r\n                                            UpdateTime,\r\n                                            ClearVersion,\r\n                                            LatestVersion,\r\n                                            AlbumListVersion,\r\n                                            AlbumVersion\r\n                                            )\r\n                                            VALUES (\r\n                                                @FileCursor,\r\n                                                @CloudPhotoVersion,\r\n                                                @SyncToken,\r\n                                                @BriefingTime,\r\n                                                @RecyCursor,\r\n                                                @Cursor,\r\n                                                @TempVersion,\r\n                                                @HasDownAll,\r\n                                                @UpdateTime,\r\n                                                @ClearVersion,\r\n                                                @LatestVersion,\r\n                                                @AlbumListVersion,\r\n                                                @AlbumVersion\r\n                                            );", albumLocalVersion, SaveManager.Instance.AlbumLocalVersionTrans).Wait();
            // After seeding, the mode matches the v1.0 seeding branch, SyncChangeLocal.
            _syncMode = SyncMode.SyncChangeLocal;

        }

    }
}
