/*
 * Lets other parts reach the album list: its local albums by id, logging album changes, and
 * focusing its list box.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Gallery;
using System.Collections.Generic;

namespace SyreBex.Interface
{
    /// <summary>
    /// 相册列表
    /// </summary>
    public interface IGalleryAlbums
    {
        /// <summary>
        /// 本地相册，键为 AlbumId
        /// </summary>
        Dictionary<string, Album> GetAlbums();

        void OperateAlbumChangeLog(OperateType operateType);

        void ListBoxFocus();
    }
}
