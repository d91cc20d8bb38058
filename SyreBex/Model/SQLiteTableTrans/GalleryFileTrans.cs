/*
 * Converts GalleryFile records between SQLite rows and objects. Writes go through InsertSQL with
 * the array from TransToParameter, whose 31 parameters match the statement's 31 placeholders by
 * name. Because the statement is INSERT OR REPLACE, a row that conflicts with an existing one on a
 * unique or primary key replaces that row whole. Reading pairs with SelectALL and turns NULLs into
 * null or 0. Booleans are stored as 1 or 0, enums as their integer values, and the time fields as
 * plain integers.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    public class GalleryFileTrans : ITransObject<GalleryFile>
    {
        /// <summary>
        /// The column list and the VALUES list must stay in the same order. Adding a column means
        /// changing this statement, TransToParameter and TransToObject together, or the new value
        /// is silently lost on one side.
        /// </summary>
        public const string InsertSQL = @"INSERT OR REPLACE INTO GalleryFile (
                                            UniqueId, FileId, AlbumId, FileName, FileType, Hash, Size, CreateTime,
                                            FirstUpdateTime, OperateTime, ThumbFileId, LcdFileId, VideoThumbId, RecycleAlbumId,
                                            RecycleTime, Guid, Expand, GalleryState, IsLocalUpload, LocalUploadTime,
                                            OriginalAlbumId, Offset, LocalPath, CoverUniqueId, ContinuousType, ContinuousName,
                                            IsFavorite, CheckSumn, VideoDownloadLocalPath, PictureMetadata, VideoMetadata
                                            )
                                            VALUES (
                                            @UniqueId, @FileId, @AlbumId, @FileName, @FileType, @Hash, @Size, @CreateTime,
                                            @FirstUpdateTime, @OperateTime, @ThumbFileId, @LcdFileId, @VideoThumbId, @RecycleAlbumId,
                                            @RecycleTime, @Guid, @Expand, @GalleryState, @IsLocalUpload, @LocalUploadTime,
                                            @OriginalAlbumId, @Offset, @LocalPath, @CoverUniqueId, @ContinuousType, @ContinuousName,
                                            @IsFavorite, @CheckSumn, @VideoDownloadLocalPath, @PictureMetadata, @VideoMetadata
                                            );";

        /// <summary>
        /// Returns every row of the table with no filter and no ordering.
        /// </summary>
        public const string SelectALL = @"SELECT * FROM GalleryFile";

        /// <summary>
        /// 按列名读取，列的顺序不限
        /// </summary>
        public GalleryFile TransToObject(SQLiteDataReader reader)
        {
            // These local helpers capture reader; a NULL text column becomes null, and any other
            // value becomes its ToString form.
            string Text(string name)
            {
                object value = reader[name];
                return value is DBNull ? null : value.ToString();
            }
            // A NULL becomes 0, so a missing FileType, GalleryState or ContinuousType reads as
            // enum value 0 and a missing flag reads as false.
            long Number(string name)
            {
                object value = reader[name];
                return value is DBNull ? 0 : Convert.ToInt64(value);
            }

            // IsLocalUpload and IsFavorite are true only for exactly 1, so a stored 2 reads as
            // false, unlike IsLocalFileDownload in CloudTaskTrans, which treats any nonzero value
            // as true. Offset is narrowed from long to int.
            return new GalleryFile()
            {
                UniqueId = Text("UniqueId"),
                FileId = Text("FileId"),
                AlbumId = Text("AlbumId"),
                FileName = Text("FileName"),
                FileType = (FileType)Number("FileType"),
                Hash = Text("Hash"),
                Size = Number("Size"),
                CreateTime = Number("CreateTime"),
                FirstUpdateTime = Number("FirstUpdateTime"),
                OperateTime = Number("OperateTime"),
                ThumbFileId = Text("ThumbFileId"),
                LcdFileId = Text("LcdFileId"),
                VideoThumbId = Text("VideoThumbId"),
                RecycleAlbumId = Text("RecycleAlbumId"),
                RecycleTime = Number("RecycleTime"),
                Guid = Text("Guid"),
                Expand = Text("Expand"),
                GalleryState = (GalleryState)Number("GalleryState"),
                IsLocalUpload = Number("IsLocalUpload") == 1,
                LocalUploadTime = Number("LocalUploadTime"),
                OriginalAlbumId = Text("OriginalAlbumId"),
                Offset = (int)Number("Offset"),
                LocalPath = Text("LocalPath"),
                CoverUniqueId = Text("CoverUniqueId"),
                ContinuousType = (ContinuousShootingType)Number("ContinuousType"),
                ContinuousName = Text("ContinuousName"),
                IsFavorite = Number("IsFavorite") == 1,
                CheckSumn = Text("CheckSumn"),
                VideoDownloadLocalPath = Text("VideoDownloadLocalPath"),
                PictureMetadata = Text("PictureMetadata"),
                VideoMetadata = Text("VideoMetadata")
            };
        }

        /// <summary>
        /// Order in the array doesn't matter because binding is by name. The bools are written as 1
        /// or 0 so that the == 1 test in TransToObject reads them back correctly.
        /// </summary>
        public SQLiteParameter[] TransToParameter(GalleryFile file)
        {
            return new SQLiteParameter[] {
                new SQLiteParameter("@UniqueId", file.UniqueId),
                new SQLiteParameter("@FileId", file.FileId),
                new SQLiteParameter("@AlbumId", file.AlbumId),
                new SQLiteParameter("@FileName", file.FileName),
                new SQLiteParameter("@FileType", (int)file.FileType),
                new SQLiteParameter("@Hash", file.Hash),
                new SQLiteParameter("@Size", file.Size),
                new SQLiteParameter("@CreateTime", file.CreateTime),
                new SQLiteParameter("@FirstUpdateTime", file.FirstUpdateTime),
                new SQLiteParameter("@OperateTime", file.OperateTime),
                new SQLiteParameter("@ThumbFileId", file.ThumbFileId),
                new SQLiteParameter("@LcdFileId", file.LcdFileId),
                new SQLiteParameter("@VideoThumbId", file.VideoThumbId),
                new SQLiteParameter("@RecycleAlbumId", file.RecycleAlbumId),
                new SQLiteParameter("@RecycleTime", file.RecycleTime),
                new SQLiteParameter("@Guid", file.Guid),
                new SQLiteParameter("@Expand", file.Expand),
                new SQLiteParameter("@GalleryState", (int)file.GalleryState),
                new SQLiteParameter("@IsLocalUpload", file.IsLocalUpload ? 1 : 0),
                new SQLiteParameter("@LocalUploadTime", file.LocalUploadTime),
                new SQLiteParameter("@OriginalAlbumId", file.OriginalAlbumId),
                new SQLiteParameter("@Offset", file.Offset),
                new SQLiteParameter("@LocalPath", file.LocalPath),
                new SQLiteParameter("@CoverUniqueId", file.CoverUniqueId),
                new SQLiteParameter("@ContinuousType", (int)file.ContinuousType),
                new SQLiteParameter("@ContinuousName", file.ContinuousName),
                new SQLiteParameter("@IsFavorite", file.IsFavorite ? 1 : 0),
                new SQLiteParameter("@CheckSumn", file.CheckSumn),
                new SQLiteParameter("@VideoDownloadLocalPath", file.VideoDownloadLocalPath),
                new SQLiteParameter("@PictureMetadata", file.PictureMetadata),
                new SQLiteParameter("@VideoMetadata", file.VideoMetadata)
            };
        }

        /// <summary>
        /// GalleryFile 的行只用 InsertSQL（INSERT OR REPLACE）整行写入
        /// </summary>
        public string TransToUpdateSQL(GalleryFile file)
        {
            // Any caller that takes the generic update path fails here with NotSupportedException,
            // whatever the file.
            throw new NotSupportedException("GalleryFile rows are written with InsertSQL");
        }
    }
}
