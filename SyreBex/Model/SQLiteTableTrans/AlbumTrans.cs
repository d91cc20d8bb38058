/*
 * Maps Album objects to and from the SQLite Album table, which is keyed by AlbumId. Albums are
 * written through InsertSQL with parameters from TransToParameter, or rewritten in place by the
 * statement TransToUpdateSQL formats from UpdateSQL. Rows are read back by TransToObject in
 * SelectSQL column order. The remaining constants rename, re-key, flag or delete one album by id,
 * count or return all rows, or clear the table. SelectAlbumSQL also combines Album with rows from
 * an AlbumLocalOperation table.
 */
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System.Data;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    public class AlbumTrans : ITransObject<Album>
    {
        /// <summary>
        /// IF NOT EXISTS keeps an existing table and its rows. IsDelete is an integer column that
        /// DeleteLocalAlbum sets to 1.
        /// </summary>
        public const string CrteateSQL = @"CREATE TABLE IF NOT EXISTS Album (
                                            AlbumId    VARCHAR PRIMARY KEY
                                                               NOT NULL,
                                            AlbumName  VARCHAR,
                                            CreateTime INTEGER,
                                            Lpath      VARCHAR,
                                            AlbumType  VARCHAR,
                                            Operation  VARCHAR,
                                            IsDelete   INTEGER,
                                            Expand     VARCHAR
                                        );";

        /// <summary>
        /// Replaces any row with the same AlbumId. Its column order is the order GetParamaters
        /// builds and TransToParameter fills.
        /// </summary>
        public const string InsertSQL = @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );";

        /// <summary>
        /// The id is placed between single quotes by string.Format, so any quote in it must be
        /// doubled beforehand.
        /// </summary>
        public const string DeleteSQL = "DELETE FROM Album WHERE AlbumId = '{0}'";

        /// <summary>
        /// The column order must match TransToObject, from index 0 for AlbumId to 7 for Expand.
        /// </summary>
        public const string SelectSQL = @"SELECT    AlbumId,
                                                    AlbumName,
                                                    CreateTime,
                                                    Lpath,
                                                    AlbumType,
                                                    Operation,
                                                    IsDelete,
                                                    Expand
                                                    FROM Album
                                                    WHERE AlbumId = '{0}';
                                                ";
        /// <summary>
        /// Placeholders {0} to {6} take field values and {7} takes AlbumId for the WHERE clause.
        /// TransToUpdateSQL passes its arguments in that order.
        /// </summary>
        public const string UpdateSQL = @"UPDATE Album 
                                     SET   AlbumName = '{0}',
                                           CreateTime = {1},
                                           Lpath = '{2}',
                                           AlbumType = '{3}',
                                           Operation = '{4}',
                                           IsDelete = {5},
                                           Expand = '{6}'
                                     WHERE AlbumId ='{7}';";
        /// <summary>
        /// Returns AlbumId, AlbumName, CreateTime, Lpath and AlbumType for each Album row whose id
        /// has no AlbumLocalOperation row. It adds one AlbumLocalOperation row per AlbumId that
        /// never appears with Operation '2'. With no aggregate, SQLite takes the other columns of
        /// each group from one of its rows. UNION drops rows that are identical in both halves. The
        /// result has five columns, not the eight TransToObject reads.
        /// </summary>
        public const string SelectAlbumSQL = @"SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType FROM Album A WHERE A.AlbumId NOT IN(
                                    SELECT B.AlbumId FROM AlbumLocalOperation B) UNION SELECT * FROM(
                                    SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType FROM AlbumLocalOperation WHERE AlbumId
                                    NOT IN (SELECT DISTINCT AlbumId FROM AlbumLocalOperation WHERE Operation = '2')
                                    GROUP BY AlbumId ORDER BY Operation DESC);";
        /// <summary>
        /// Keeps the row and only sets IsDelete to 1, whereas DeleteAlbum removes the row.
        /// </summary>
        public const string DeleteLocalAlbum = @"UPDATE Album Set IsDelete = 1 WHERE AlbumId = '{0}';";

        public const string UpdataAlbumName = @"UPDATE Album Set AlbumName = '{0}' WHERE AlbumId = '{1}';";
        public const string DeleteAlbum = @"Delete From Album WHERE AlbumId = '{0}';";
        public const string UpdateAlbumOperation = @"UPDATE Album Set Operation = '{0}' WHERE AlbumId = '{1}';";
        /// <summary>
        /// Changes the primary key, so the UPDATE fails on the PRIMARY KEY constraint if the new id
        /// already belongs to another row.
        /// </summary>
        public const string UpdataAlbumId = @"UPDATE Album Set AlbumId = '{0}' WHERE AlbumId = '{1}';";
        public const string SelectCount = "SELECT COUNT(*)  FROM Album";
        public const string SelectALL = @"SELECT * FROM Album";
        public const string DeleteAll = @"DELETE FROM Album";

        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[] {
                 new SQLiteParameter("@AlbumId",DbType.String),
                   new SQLiteParameter("@AlbumName",DbType.String),
                 new SQLiteParameter("@CreateTime",DbType.Int64),
                  new SQLiteParameter("@Lpath",DbType.String),
                new SQLiteParameter("@AlbumType",DbType.String),
                 new SQLiteParameter("@Operation",DbType.String),
                 new SQLiteParameter("@IsDelete",DbType.Int32),
                 new SQLiteParameter("@Expand",DbType.String)
            };
        }

        /// <summary>
        /// Reads by ordinal, in SelectSQL order. NULL text becomes string.Empty, while CreateTime
        /// at index 2 and IsDelete at index 6 are read with no null check.
        /// </summary>
        public Album TransToObject(System.Data.SQLite.SQLiteDataReader reader)
        {
            return new Album()
            {
                AlbumId = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
                AlbumName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                CreateTime = reader.GetInt64(2),
                Lpath = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                AlbumType = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                Operation = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                IsDelete = reader.GetInt32(6),
                Expand = reader.IsDBNull(7) ? string.Empty : reader.GetString(7)
            };
        }

        public SQLiteParameter[] TransToParameter(Album album)
        {
            var Parameters = GetParamaters();
            Parameters[0].Value = album.AlbumId;
            Parameters[1].Value = album.AlbumName;
            Parameters[2].Value = album.CreateTime;
            Parameters[3].Value = album.Lpath;
            Parameters[4].Value = album.AlbumType;
            Parameters[5].Value = album.Operation;
            Parameters[6].Value = album.IsDelete;
            Parameters[7].Value = album.Expand;
            return Parameters;
        }

        /// <summary>
        /// Doubles quotes in the text fields and formats the numbers directly. AlbumId comes last
        /// to fill {7}, so only that album's row is rewritten.
        /// </summary>
        public string TransToUpdateSQL(Album album)
        {
            return string.Format(UpdateSQL,
                EscapeSqlText(album.AlbumName),
                album.CreateTime,
                EscapeSqlText(album.Lpath),
                EscapeSqlText(album.AlbumType),
                EscapeSqlText(album.Operation),
                album.IsDelete,
                EscapeSqlText(album.Expand),
                EscapeSqlText(album.AlbumId)
                );
        }

        /// <summary>
        /// Doubles each single quote so the text stays one SQL literal. Null stays null and is
        /// formatted as an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
