/*
 * Checks the cloud album version and then does one of three things: resets the local gallery table
 * and reloads local files, runs an all-down briefing pass, or only reloads local files. The exact
 * string "v1.0" in ShareData.CloudPhotoVersion picks the first protocol, and any other value picks
 * the second. Both branches share the same state: the _isRuning guard, the allDownRequestFailed
 * flag and the in-memory originalSource collection. A small extension also removes matching items
 * from an ObservableCollection.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.ServiceModel.CloudPhotoV2;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service.Briefing;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        /// <summary>
        ///     All Down Function.
        /// </summary>
        public async void ContinueAllDown()
        {
            // This loop acts as a plain guard, because its body returns on the first pass: while
            // _isRuning is set, the call only logs and does nothing else.
            while (_isRuning)
            {
                LogHelper.WriteSyncLog("ContinueAllDown But Is Runing");
                return;
            }
            // The method is async void, so callers cannot await it or see its failures; exceptions
            // raised inside are only logged by the catch at the end.
            try
            {
                if ("v1.0".Equals(ShareData.CloudPhotoVersion))
                {
                    var latestResponse = LockOperation.GetVersion(true);
                    // A null response or any non-zero code counts as a failed request and sets
                    // allDownRequestFailed.
                    if (latestResponse == null || latestResponse.code != 0)
                    {
                        allDownRequestFailed = true;
                        LogHelper.WriteSyncLog("ContinueAllDown Get Cloud Version Failed");
                    }
                    else
                    {
                        // An expired sync token is only logged here: no reload runs and no failure
                        // flag is set.
                        if (latestResponse.synctokenExpired)
                        {
                            LogHelper.WriteSyncLog("ContinueAllDown SynctokenExpired Is True");
                        }
                        else if (VersionChanged(latestResponse.latestVersion))
                        {
                            LogHelper.WriteSyncLog("ContinueAllDown Version Changed");
                            var briefNumber = BriefingHelper.Instance.GetMinNum();
                            int? localmax = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Max(Offset) FROM GalleryFile;");
                            int? localmin = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Min(Offset) FROM GalleryFile;");
                            // The minimum offset is capped at 0, so positive offsets never add to
                            // the sum, while a negative one lowers it. For example, max 50 and min
                            // -10 give 40, but max 50 and min 5 give 50.
                            if (localmin > 0)
                            {
                                localmin = 0;
                            }
                            // These are lifted int? operators, so if either query yields null the
                            // sum is null and the comparison is false, which leads to the briefing
                            // path. With a briefNumber of 45 against the sum of 40 above, the
                            // local reset runs.
                            if (briefNumber > (localmax + localmin))
                            {
                                // The delete must run before offsets are zeroed: once every Offset
                                // is 0, the "Offset != 0" filter would match no rows. The stored
                                // version is then set to the cloud one, with UpdateTime 0.
                                SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                                SQLiteDBHelper.Instance.ExecuteNonQuery(@"UPDATE GalleryFile SET Offset = 0;");
                                SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format(@"UPDATE AlbumLocalVersion SET LatestVersion = {0}, UpdateTime = {1}",
                                        latestResponse.latestVersion, 0));
                                // ToList gathers the matches first, so the loop walks a fixed list
                                // even if removing items changes originalSource.
                                var deletedFiles = originalSource.Where(x => x.GalleryState == GalleryState.Default).ToList();
                                for (var i = 0; i < deletedFiles.Count; i++)
                                {
                                    RemoveItemFromOriginalSource(deletedFiles[i]);
                                }
                                await UpdataLocalFiles();
                            }
                            else
                            {
                                // Briefing
                                var brief = BriefingHelper.Instance.BeginBriefing(BriefingType.AllDown);
                                // Success finishes the all-down pass and Failed sets the failure
                                // flag; any other result leaves state unchanged.
                                LogHelper.WriteTraceLog(ModuleType.CloudPhoto, UpLogType.Gallery_Value, GetType().Name, "BriefingResult", brief.ToString());
                                if (brief == BriefingResult.Success)
                                {
                                    AllDownCompleted();
                                }
                                else if (brief == BriefingResult.Failed)
                                {
                                    allDownRequestFailed = true;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.WriteSyncLog("ContinueAllDown Version Not Changed");
                            await UpdataLocalFiles();
                        }
                    }
                }                        
                else
                {
                    var latestResponse = CloudPhotoV2Helper.Instance.GetAllVersion(false);
                    if (latestResponse != null)
                    {
                        long latestVersion;
                        // The parse result is ignored, so an unparsable or null version leaves
                        // latestVersion at 0, and that value is what VersionChanged receives.
                        long.TryParse(latestResponse.latestVersion, out latestVersion);
                        if (VersionChanged(latestVersion))
                        {
                            LogHelper.WriteSyncLog("ContinueAllDown Version Changed");
                            var briefNumber = BriefingHelper.Instance.GetMinNum();
                            // This path compares the total row count rather than offsets. For
                            // example, a briefNumber of 120 against 100 rows triggers the reset; a
                            // null count makes the comparison false and runs the briefing.
                            int? localMaxNumber = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT count(*) FROM GalleryFile;");
                            if (briefNumber > localMaxNumber)
                            {
                                SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                                SQLiteDBHelper.Instance.ExecuteNonQuery(@"UPDATE GalleryFile SET Offset = 0;");
                                SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format(@"UPDATE AlbumLocalVersion SET LatestVersion = {0}, UpdateTime = {1}",
                                        latestVersion, 0));
                                var deletedFiles = originalSource.Where(x => x.GalleryState == GalleryState.Default).ToList();
                                for (var i = 0; i < deletedFiles.Count; i++)
                                {
                                    RemoveItemFromOriginalSource(deletedFiles[i]);
                                }
                                await UpdataLocalFiles();
                            }
                            else
                            {
                                // Briefing
                                var brief = BriefingHelper.Instance.BeginBriefing(BriefingType.AllDown);
                                LogHelper.WriteTraceLog(ModuleType.CloudPhoto, UpLogType.Gallery_Value, GetType().Name, "BriefingResult", brief.ToString());
                                if (brief == BriefingResult.Success)
                                {
                                    AllDownCompleted();
                                }
                                else if (brief == BriefingResult.Failed)
                                {
                                    allDownRequestFailed = true;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.WriteSyncLog("ContinueAllDown Version Not Changed");
                            await UpdataLocalFiles();
                        }
                    }
                    else
                    {
                        // Only a null response counts as failure on this path.
                        allDownRequestFailed = true;
                        LogHelper.WriteSyncLog("ContinueAllDown Get Cloud Version Failed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed and do not set allDownRequestFailed.
                LogHelper.WriteErrorLog(ex);
            }
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Remove items in list by filter.
        /// </summary>
        /// <param name="condition">Filter</param>
        public static int RemoveAll<T>(
            this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            // The matches are copied to a list first, because removing from an
            // ObservableCollection while a Where query still enumerates it throws
            // InvalidOperationException. A null condition makes Where throw ArgumentNullException.
            var matches = coll.Where(condition).ToList();
            foreach (var item in matches)
            {
                // Each Remove drops the first equal occurrence and raises its own
                // CollectionChanged event. An item that appears twice is listed twice, so both
                // copies go.
                coll.Remove(item);
            }
            // The result is the number of matched items, which equals the number of removals made.
            return matches.Count;
        }
    }
}
