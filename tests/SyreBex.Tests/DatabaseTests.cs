using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Utils;
using System.Data;
using System.Data.SQLite;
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
            SQLiteDBHelper.DataBasePath = Path.GetTempFileName();
        }

        [Fact]
        public async Task AlbumIsSavedAndReadBackThroughAlbumTrans()
        {
            var album = new Album { AlbumId = "album-1", AlbumName = "Tom's trip", CreateTime = 1700000000000, Lpath = "/a", AlbumType = "0", Operation = "1", IsDelete = 0, Expand = "{\"emptyShow\":\"0\"}" };
            await SQLiteDBHelper.Instance.FastExecuteItemAsync(AlbumTrans.InsertSQL, album, SaveManager.Instance.AlbumTrans);

            var read = SQLiteDBHelper.Instance.ExecuteReaderList(string.Format(AlbumTrans.SelectSQL, album.AlbumId), SaveManager.Instance.AlbumTrans);

            var row = Assert.Single(read);
            Assert.Equal(album.AlbumName, row.AlbumName);
            Assert.Equal(album.CreateTime, row.CreateTime);
            Assert.Equal(album.Operation, row.Operation);
            Assert.Equal(album.Expand, row.Expand);
        }

        [Fact]
        public async Task AlbumVersionWrittenWithoutWaitingIsReadBackInOrder()
        {
            // As the plug-in does: the delete and the insert are not awaited, the read that follows sees the new row.
            var version = new AlbumLocalVersion { AlbumVersion = "av", AlbumListVersion = "alv", LatestVersion = 42, ClearVersion = "cv", SyncToken = "st", TempVersion = -1, HasDownAll = 1, UpdateTime = 1700000000, CloudPhotoVersion = "v1.0" };
            _ = SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");
            _ = SQLiteDBHelper.Instance.FastExecuteItemAsync(AlbumLocalVersionTrans.InsertSQL, version, SaveManager.Instance.AlbumLocalVersionTrans);
            _ = SQLiteDBHelper.Instance.ExecuteNonQueryAsync(AlbumLocalVersionTrans.UpdataTempVersion, SaveManager.Instance.AlbumLocalVersionTrans.UpdateTempVersionParameter(7, "c1", "r1"));

            var versions = await SQLiteDBHelper.Instance.ExecuteReaderListAsync("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);

            var row = Assert.Single(versions);
            Assert.Equal(42, row.LatestVersion);
            Assert.Equal(1, row.HasDownAll);
            Assert.Equal("st", row.SyncToken);
            Assert.Equal("v1.0", row.CloudPhotoVersion);
            Assert.Equal(7, row.TempVersion);
            Assert.Equal("c1", row.Cursor);
            Assert.Equal(string.Empty, row.FileCursor);
        }

        [Fact]
        public void UserPropertiesUpdateOfMainWindowChangesTheStoredValue()
        {
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync("INSERT OR REPLACE INTO UserProperties (Key, Value) VALUES (@Key, @Value);",
                new[] { new SQLiteParameter("@Key", "IsAutoLogin"), new SQLiteParameter("@Value", "True") });

            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", false, "IsAutoLogin"));

            Assert.Equal("False", SQLiteDBHelper.Instance.StringReader("Select Value FROM UserProperties WHERE Key='IsAutoLogin';"));
        }

        [Fact]
        public void FailingStatementGivesNoListAndLaterStatementsStillRun()
        {
            var list = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM Album WHERE NoSuchColumn = 1", SaveManager.Instance.AlbumTrans);

            Assert.Null(list);
            Assert.Equal(-1, SQLiteDBHelper.Instance.ExecuteNonQuery("alter table AlbumLocalVersion add column FileCursor varchar;"));
            var columns = SQLiteDBHelper.Instance.ExecuteDataTable("PRAGMA table_info([AlbumLocalVersion]);");
            Assert.Contains(columns.Rows.Cast<DataRow>(), row => "FileCursor".Equals(row["name"]));
        }
    }
}
