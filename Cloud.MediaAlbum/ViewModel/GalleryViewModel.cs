/*
 * Sets up the gallery module's view model. The constructor creates the gallery's own view model
 * for the given sync mode and registers this object as the app-wide album source. Through that
 * source, other code reads albums from the local database, logs album changes and asks the view to
 * focus the album list.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Service;
using SyreBex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// 相册模块的视图模型，View=Gallery：图库（GalleryUserControlViewModel）和相册列表
    /// </summary>
    public class GalleryViewModel : BindableBase, IGalleryAlbums
    {
        public GalleryViewModel(SyncMode syncMode)
        {
            GalleryUserControlViewModel = new GalleryUserControlViewModel(syncMode);
            // The most recently constructed instance takes the shared AppManager slot. Dispose
            // clears the slot only while it still points here.
            AppManager.Instance.GalleryAlbums = this;
        }

        public GalleryUserControlViewModel GalleryUserControlViewModel { get; }

        /// <summary>
        /// 请界面把焦点给相册列表
        /// </summary>
        public event Action ListBoxFocusAction;

        /// <summary>
        /// 本地库中的相册，键为 AlbumId
        /// </summary>
        public Dictionary<string, Album> GetAlbums()
        {
            // Reads every album row and keys it by AlbumId; ToDictionary throws if two rows share
            // an AlbumId.
            return SQLiteDBHelper.Instance.ExecuteReaderList(AlbumTrans.SelectALL, SaveManager.Instance.AlbumTrans).ToDictionary(x => x.AlbumId);
        }

        public void OperateAlbumChangeLog(OperateType operateType)
        {
            BiLogManager.Instance.OperateLog(UpLogType.GalleryModuleLog, "AlbumChange " + operateType);
        }

        public void ListBoxFocus()
        {
            ListBoxFocusAction?.Invoke();
        }

        /// <summary>
        /// 模块卸载
        /// </summary>
        public void Dispose()
        {
            GalleryUserControlViewModel.Dispose();
            // A newer view model may have registered itself since this one was built, so the slot
            // is cleared only while it still holds this instance and a newer registration is left
            // alone.
            if (AppManager.Instance.GalleryAlbums == this)
            {
                AppManager.Instance.GalleryAlbums = null;
            }
        }
    }
}
