/*
 * Checks SQLiteDBHelper against a database file in the temp folder. Rows are written through the
 * Trans mappers held by SaveManager and read back through the same mappers. One test issues writes
 * without awaiting them and relies on the helper running statements in the order they were issued.
 * Another inserts and then reads a row by its key. The last shows that a failing statement yields
 * null or -1 instead of an exception, and that the helper keeps working afterwards. The tests
 * share a database and clear AlbumLocalVersion before inserting, so their single-row assertions
 * hold in any order.
 */
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Utils;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SyreBex.Tests
{
    // The program has one database (path and connection): the tests using it run one at a time.
    [Collection(TestCloudServer.Collection)]
    public class DatabaseTests
    {
        static DatabaseTests()
        {
            // A static constructor runs before the type is first used, so every test here sees
            // this path. Path.GetTempFileName creates an empty file.
            SQLiteDBHelper.DataBasePath = Path.GetTempFileName();
        }

        [Fact]
        public async Task RowsWrittenWithoutWaitingAreReadBackInOrderThroughTheirTrans()
        {
            // As the plug-in does: the writes are not awaited, the reads that follow see the new rows.
            var album = new Album { AlbumId = "album-1", AlbumName = "Tom's trip", CreateTime = 1700000000000, Lpath = "/a", AlbumType = "0", Operation = "1", IsDelete = 0, Expand = "{\"emptyShow\":\"0\"}" };
            // The returned Task is discarded. The reads below only see this row if the helper runs
            // queued statements in order.
            _ = SQLiteDBHelper.Instance.FastExecuteItemAsync(AlbumTrans.InsertSQL, album, SaveManager.Instance.AlbumTrans);
            var version = new AlbumLocalVersion { AlbumVersion = "av", AlbumListVersion = "alv", LatestVersion = 42, ClearVersion = "cv", SyncToken = "st", TempVersion = -1, HasDownAll = 1, UpdateTime = 1700000000, CloudPhotoVersion = "v1.0" };
            // The delete is also queued ahead of the insert, so Assert.Single finds exactly the
            // row added next.
            _ = SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");
            _ = SQLiteDBHelper.Instance.FastExecuteItemAsync(AlbumLocalVersionTrans.InsertSQL, version, SaveManager.Instance.AlbumLocalVersionTrans);
            // This moves TempVersion from -1 to 7 and sets Cursor to "c1", which the asserts below
            // check.
            _ = SQLiteDBHelper.Instance.ExecuteNonQueryAsync(AlbumLocalVersionTrans.UpdataTempVersion, SaveManager.Instance.AlbumLocalVersionTrans.UpdateTempVersionParameter(7, "c1", "r1"));

            var albums = await SQLiteDBHelper.Instance.ExecuteReaderListAsync(string.Format(AlbumTrans.SelectSQL, album.AlbumId), SaveManager.Instance.AlbumTrans);
            var versions = await SQLiteDBHelper.Instance.ExecuteReaderListAsync("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);

            var read = Assert.Single(albums);
            Assert.Equal(album.AlbumName, read.AlbumName);
            Assert.Equal(album.CreateTime, read.CreateTime);
            Assert.Equal(album.Expand, read.Expand);
            var row = Assert.Single(versions);
            Assert.Equal(42, row.LatestVersion);
            Assert.Equal(1, row.HasDownAll);
            Assert.Equal("st", row.SyncToken);
            Assert.Equal("v1.0", row.CloudPhotoVersion);
            Assert.Equal(7, row.TempVersion);
            Assert.Equal("c1", row.Cursor);
            // FileCursor was never set on the object, and it reads back as an empty string, not
            // null.
            Assert.Equal(string.Empty, row.FileCursor);
        }

        [Fact]
        public void AnAlbumVersionReadByItsKeyHasEachColumnInItsField()
        {
            var version = new AlbumLocalVersion { AlbumVersion = "kv", LatestVersion = 5, TempVersion = -1, SyncToken = "st", CloudPhotoVersion = "v2.0", FileCursor = "fc" };
            // Here the delete runs synchronously and the insert is waited on, so the row exists
            // before the read.
            SQLiteDBHelper.Instance.ExecuteNonQuery("DELETE FROM AlbumLocalVersion");
            SQLiteDBHelper.Instance.FastExecuteItemAsync(AlbumLocalVersionTrans.InsertSQL, version, SaveManager.Instance.AlbumLocalVersionTrans).Wait();

            // SelectSQL is a format string that takes the AlbumVersion key.
            var row = Assert.Single(SQLiteDBHelper.Instance.ExecuteReaderList(string.Format(AlbumLocalVersionTrans.SelectSQL, "kv"), SaveManager.Instance.AlbumLocalVersionTrans));

            Assert.Equal(5, row.LatestVersion);
            Assert.Equal("st", row.SyncToken);
            Assert.Equal("v2.0", row.CloudPhotoVersion);
            Assert.Equal("fc", row.FileCursor);
        }

        [Fact]
        public void FailingStatementGivesNoListAndLaterStatementsStillRun()
        {
            var list = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM Album WHERE NoSuchColumn = 1", SaveManager.Instance.AlbumTrans);

            // A statement naming a missing column gives null and does not throw.
            Assert.Null(list);
            Assert.Equal(-1, SQLiteDBHelper.Instance.ExecuteNonQuery("alter table AlbumLocalVersion add column FileCursor varchar;"));
            var columns = SQLiteDBHelper.Instance.ExecuteDataTable("PRAGMA table_info([AlbumLocalVersion]);");
            Assert.Contains(columns.Rows.Cast<DataRow>(), row => "FileCursor".Equals(row["name"]));
        }
    }
}
