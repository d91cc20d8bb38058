/*
 * Checks two kinds of settings: user properties round-tripped through the program's SQLite
 * database, and PcclientPropertiesModel read from server JSON. The static constructor gives the
 * database a temp file when no path is set yet, and the collection attribute keeps these tests
 * from running alongside the others that use it.
 */
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System.IO;
using Xunit;

namespace SyreBex.Tests
{
    // The program has one database (path and connection): the tests using it run one at a time.
    [Collection(TestCloudServer.Collection)]
    public class SharedStateTests
    {
        static SharedStateTests()
        {
            // Only when no other test has already set a path, so a database already in use is
            // kept.
            if (SQLiteDBHelper.DataBasePath == null)
            {
                SQLiteDBHelper.DataBasePath = Path.GetTempFileName();
            }
        }

        [Fact]
        public void SettingsWrittenAsTheWindowsWriteThemAreReadBackAfterAReload()
        {
            // First start: the keys not stored yet get their rows, with the defaults.
            SQLiteDBHelper.Instance.ExecuteNonQuery("DELETE FROM UserProperties;");
            // After the delete, loading is expected to insert rows holding the defaults: 1 for the
            // album first-entry flag and true for the tray setting.
            ShareData.LoadUserProperties();
            Assert.Equal(1, ShareData.UserPropertiesShow.IsFirstEnterAlbum);
            Assert.True(ShareData.UserPropertiesShow.ShowGalvorioDriveTray);

            // MainWindow on the first album entry, the sync folder window, and a bool formatted
            // into the SQL as "False".
            ShareData.UserPropertiesShow.IsFirstEnterAlbum = 0;
            // Written as the window code writes it: the number formatted straight into the SQL and
            // the key taken from the property's name.
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format(@"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';", ShareData.UserPropertiesShow.IsFirstEnterAlbum,
                PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsFirstEnterAlbum)));
            ShareData.UserPropertiesShow.SyncCloudFolder = @"D:\Tom's cloud";
            // The apostrophe is doubled so the value stays one SQL literal; the reload has to
            // return it with a single apostrophe.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.SyncCloudFolder.Replace("'", "''"), "SyncCloudFolder"));
            // false formats into the SQL as False, and loading is expected to read that back as
            // false.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", false, "ShowGalvorioDriveTray"));

            // A fresh object, so the values checked next can only come from the database and not
            // from memory.
            ShareData.UserPropertiesShow = new UserPropertiesShow();
            ShareData.LoadUserProperties();

            Assert.Equal(0, ShareData.UserPropertiesShow.IsFirstEnterAlbum);
            Assert.Equal(@"D:\Tom's cloud", ShareData.UserPropertiesShow.SyncCloudFolder);
            Assert.False(ShareData.UserPropertiesShow.ShowGalvorioDriveTray);
        }

        [Fact]
        public void PortalPathOfAPageIsTheServersElseItsNameAndTheRecycleViewIsOnTheCollectionPage()
        {
            // The JSON supplies RetryCount and one portal path; every other property keeps the
            // model's default.
            var properties = JsonConvert.DeserializeObject<PcclientPropertiesModel>(
                "{\"RetryCount\":5,\"PortalPaths\":{\"Collection\":\"/cloud/#/collection\"}}");

            // The recycle view is expected to use the Collection page's server path.
            Assert.Equal("/cloud/#/collection", properties.GetPortalPath(PageType.Collection_Recycle));
            // With no server path for it, PurchaseSpace falls back to its own name, giving
            // /purchasespace.
            Assert.Equal("/purchasespace", properties.GetPortalPath(PageType.PurchaseSpace));
            Assert.Equal(5, properties.RetryCount);
            // UploadMaxCount is absent from the JSON, so 1000 is the model's default.
            Assert.Equal(1000, properties.UploadMaxCount);
        }
    }
}
