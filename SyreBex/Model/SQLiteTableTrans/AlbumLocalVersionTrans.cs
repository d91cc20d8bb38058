/*
 * Maps AlbumLocalVersion objects to and from the SQLite table of the same name, which holds rows
 * keyed by AlbumVersion with list versions, sync cursors and timestamps. Rows are written with
 * InsertSQL and the array from TransToParameter, whose positions are filled in the same order
 * GetParamaters creates them. Rows are read with SelectSQL or SelectALL and turned into objects by
 * TransToObject, which reads columns by index. TransToUpdateSQL formats UpdateSQL after doubling
 * quotes in text values. The short single-purpose updates have no WHERE clause, so each one
 * changes every row of the table.
 */
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System.Data;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// Implements ITransObject for AlbumLocalVersion; the SQL constants and the parameter and
    /// reader helpers below share one column layout, so any column change has to be made in every
    /// one of them.
    /// </summary>
    public class AlbumLocalVersionTrans : ITransObject<AlbumLocalVersion>
    {
        /// <summary>
        /// IF NOT EXISTS leaves an existing table untouched, so columns missing from an older table
        /// are added by the ALTER statements below rather than by this one.
        /// </summary>
        public const string CrteateSQL = @"CREATE TABLE IF NOT EXISTS AlbumLocalVersion (
                                            AlbumVersion VARCHAR PRIMARY KEY
                                                                     NOT NULL,
                                            AlbumListVersion VARCHAR,
                                            LatestVersion INTEGER,
                                            ClearVersion     VARCHAR,
                                            UpdateTime INTEGER,
                                            HasDownAll       INTEGER,
                                            TempVersion INTEGER,
                                            Cursor           VARCHAR,
                                            RecyCursor VARCHAR,
                                            BriefingTime INTEGER,
                                            SyncToken VARCHAR,
                                            CloudPhotoVersion VARCHAR,
                                            FileCursor VARCHAR
                                        );";

        /// <summary>
        /// INSERT OR REPLACE deletes any row with the same AlbumVersion key before writing, so it
        /// works as an upsert; the column order, FileCursor first and AlbumVersion last, is the
        /// order GetParamaters and TransToParameter use.
        /// </summary>
        public const string InsertSQL = @"INSERT OR REPLACE INTO AlbumLocalVersion (
                                            FileCursor,
                                            CloudPhotoVersion,
                                            SyncToken,
                                            BriefingTime,
                                            RecyCursor,
                                            Cursor,
                                            TempVersion,
                                            HasDownAll,
                                            UpdateTime,
                                            ClearVersion,
                                            LatestVersion,
                                            AlbumListVersion,
                                            AlbumVersion
                                            )
                                            VALUES (
                                                @FileCursor,
                                                @CloudPhotoVersion,
                                                @SyncToken,
                                                @BriefingTime,
                                                @RecyCursor,
                                                @Cursor,
                                                @TempVersion,
                                                @HasDownAll,
                                                @UpdateTime,
                                                @ClearVersion,
                                                @LatestVersion,
                                                @AlbumListVersion,
                                                @AlbumVersion
                                            );";

        /// <summary>
        /// string.Format puts the key inside single quotes, so a quote in the key must be doubled
        /// first, as EscapeSqlText does.
        /// </summary>
        public const string DeleteSQL = "DELETE FROM AlbumLocalVersion WHERE AlbumVersion = '{0}'";

        /// <summary>
        /// The column order here must match the indices TransToObject reads, from 0 for
        /// AlbumVersion to 12 for FileCursor.
        /// </summary>
        public const string SelectSQL = @"SELECT   AlbumVersion,
                                                    AlbumListVersion,
                                                    LatestVersion,
                                                    ClearVersion,
                                                    UpdateTime,
                                                    HasDownAll,
                                                    TempVersion,
                                                    Cursor,
                                                    RecyCursor,
                                                    BriefingTime,
                                                    SyncToken,
                                                    CloudPhotoVersion,
                                                    FileCursor
                                                    FROM AlbumLocalVersion
                                                    WHERE AlbumVersion = '{0}';
                                                ";

        /// <summary>
        /// Placeholders {0} to {8} take field values and {9} takes the AlbumVersion key for the
        /// WHERE clause; TransToUpdateSQL passes its arguments in this order.
        /// </summary>
        public const string UpdateSQL = @"UPDATE AlbumLocalVersion
                                           SET AlbumListVersion = '{0}',
                                           LatestVersion = {1},  
                                           ClearVersion = '{2}',
                                           UpdateTime = {3},
                                           HasDownAll = {4},
                                           TempVersion = {5},
                                           Cursor = '{6}',
                                           RecyCursor = '{7}',
                                            BriefingTime='{8}'
                                     WHERE AlbumVersion = '{9}'";
        /// <summary>
        /// Like the other short updates that follow, this has no WHERE clause and writes the value
        /// into every row.
        /// </summary>
        public const string UpdateUpdateTime = @"UPDATE AlbumLocalVersion SET UpdateTime = {0}";
        public const string UpdateAlbumVersion = @"UPDATE AlbumLocalVersion SET AlbumListVersion = '{0}', UpdateTime = {1}";
        public const string UpdataTempVersion = @"UPDATE AlbumLocalVersion SET TempVersion = @TempVersion , Cursor = @Cursor , RecyCursor = @RecyCursor";
        public const string SelectALL = @"SELECT * FROM AlbumLocalVersion";
        public const string DeleteAll = @"DELETE FROM AlbumLocalVersion";
        public const string UpdateFileVersion = @"UPDATE AlbumLocalVersion SET LatestVersion = {0}, UpdateTime = {1}";
        /// <summary>
        /// Always sets the flag to the constant 1; none of these statements sets it back to 0.
        /// </summary>
        public const string UpdateHasDownAll = @"UPDATE AlbumLocalVersion SET HasDownAll = 1";
        public const string UpdateBriefingVersion = @"UPDATE AlbumLocalVersion SET  UpdateTime = {0}, BriefingTime = {1};";
        public const string UpdateClearVersion = @"UPDATE AlbumLocalVersion SET ClearVersion = '{0}'";
        public const string UpdataBriefingTime = @"UPDATE AlbumLocalVersion SET BriefingTime = {0};";
        public const string UpdataSyncToken = @"UPDATE AlbumLocalVersion SET SyncToken = '{0}';";
        public const string QueryColName = "PRAGMA table_info([AlbumLocalVersion]);";
        /// <summary>
        /// SQLite rejects ADD COLUMN for a column that already exists, so this statement and
        /// AddColFileCursor only succeed on a table that lacks those columns. Added columns go at
        /// the end of the table.
        /// </summary>
        public const string AddColCloudPhotoVersion = "alter table AlbumLocalVersion add column CloudPhotoVersion varchar;";
        public const string AddColFileCursor = "alter table AlbumLocalVersion add column FileCursor varchar;";
        public const string UpdataCloudPhotoVersion = @"UPDATE AlbumLocalVersion SET CloudPhotoVersion = '{0}';";
        public const string UpdataFileCursor = @"UPDATE AlbumLocalVersion SET FileCursor = '{0}';";

        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[] {
                new SQLiteParameter("@FileCursor",DbType.String),
                   new SQLiteParameter("@CloudPhotoVersion",DbType.String),
                 new SQLiteParameter("@SyncToken",DbType.String),
                  new SQLiteParameter("@BriefingTime",DbType.Int64),
                new SQLiteParameter("@RecyCursor",DbType.String),
                 new SQLiteParameter("@Cursor",DbType.String),
                 new SQLiteParameter("@TempVersion",DbType.Int64),
                 new SQLiteParameter("@HasDownAll",DbType.Int32),
                 new SQLiteParameter("@UpdateTime",DbType.Int64),
                 new SQLiteParameter("@ClearVersion",DbType.String),
                 new SQLiteParameter("@LatestVersion",DbType.Int32),
                 new SQLiteParameter("@AlbumListVersion",DbType.String),
                 new SQLiteParameter("@AlbumVersion",DbType.String),
            };
        }

        /// <summary>
        /// Reads by ordinal, so the reader's columns must come in SelectSQL order. NULL text
        /// columns become string.Empty, while the integer columns at indices 2, 4, 5, 6 and 9 are
        /// read with no null check.
        /// </summary>
        public AlbumLocalVersion TransToObject(System.Data.SQLite.SQLiteDataReader reader)
        {
            return new AlbumLocalVersion()
            {
                AlbumVersion = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
                AlbumListVersion = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                LatestVersion = reader.GetInt64(2),
                ClearVersion = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                UpdateTime = reader.GetInt64(4),
                HasDownAll = reader.GetInt32(5),
                TempVersion = reader.GetInt64(6),
                Cursor = reader.IsDBNull(7) ? string.Empty : reader.GetString(7),
                RecyCursor = reader.IsDBNull(8) ? string.Empty : reader.GetString(8),
                BriefingTime = reader.GetInt64(9),
                SyncToken = reader.IsDBNull(10) ? string.Empty : reader.GetString(10),
                CloudPhotoVersion = reader.IsDBNull(11) ? string.Empty : reader.GetString(11),
                FileCursor = reader.IsDBNull(12) ? string.Empty : reader.GetString(12),
            };
        }

        public SQLiteParameter[] TransToParameter(AlbumLocalVersion version)
        {
            var Parameters = GetParamaters();
            Parameters[0].Value = version.FileCursor;
            Parameters[1].Value = version.CloudPhotoVersion;
            Parameters[2].Value = version.SyncToken;
            Parameters[3].Value = version.BriefingTime;
            Parameters[4].Value = version.RecyCursor;
            Parameters[5].Value = version.Cursor;
            Parameters[6].Value = version.TempVersion;
            Parameters[7].Value = version.HasDownAll;
            Parameters[8].Value = version.UpdateTime;
            Parameters[9].Value = version.ClearVersion;
            Parameters[10].Value = version.LatestVersion;
            Parameters[11].Value = version.AlbumListVersion;
            Parameters[12].Value = version.AlbumVersion;

            return Parameters;
        }

        /// <summary>
        /// Text fields go through EscapeSqlText and numbers are formatted as they are. AlbumVersion
        /// fills {9}, the WHERE key, so only the row with that key changes.
        /// </summary>
        public string TransToUpdateSQL(AlbumLocalVersion version)
        {
            return string.Format(UpdateSQL,
                EscapeSqlText(version.AlbumListVersion),
                version.LatestVersion,
                EscapeSqlText(version.ClearVersion),
                version.UpdateTime,
                version.HasDownAll,
                version.TempVersion,
                EscapeSqlText(version.Cursor),
                EscapeSqlText(version.RecyCursor),
                version.BriefingTime,
                EscapeSqlText(version.AlbumVersion),
                EscapeSqlText(version.SyncToken));

        }

        /// <summary>
        /// Doubles each single quote so the value stays a single SQL string literal; for example,
        /// it's becomes it''s. A null value stays null, and string.Format writes null as an empty
        /// string, which gives ''.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Creates the three named parameters for UpdataTempVersion in one call; because that
        /// statement has no WHERE clause, the values reach every row.
        /// </summary>
        public SQLiteParameter[] UpdateTempVersionParameter(long tempVersion, string cursor, string recyCursor)
        {
            var parameter = new SQLiteParameter[]
            {
                new SQLiteParameter("@TempVersion", DbType.Int64),
                new SQLiteParameter("@Cursor", DbType.String),
                new SQLiteParameter("@RecyCursor", DbType.String)
            };
            parameter[0].Value = tempVersion;
            parameter[1].Value = cursor;
            parameter[2].Value = recyCursor;

            return parameter;
        }

    }
}
