/*
 * Holds one shared instance of each SQLite table mapper and hands database shutdown to
 * SQLiteDBHelper. Other code reaches the mappers through SaveManager.Instance, as the sync code
 * does for albums and local versions.
 */
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Utils;
using System.Threading.Tasks;

namespace SyreBex.Service
{
    /// <summary>
    /// 各数据表的转换对象，以及退出时关闭数据库
    /// </summary>
    public class SaveManager
    {
        /// <summary>
        /// The mappers are property initializers, so all of them exist as soon as this single
        /// instance is created.
        /// </summary>
        private static readonly SaveManager instance = new SaveManager();

        public static SaveManager Instance
        {
            get { return instance; }
        }

        public AlbumTrans AlbumTrans { get; } = new AlbumTrans();

        public AlbumLocalVersionTrans AlbumLocalVersionTrans { get; } = new AlbumLocalVersionTrans();

        public UserLogTrans UserLogTrans { get; } = new UserLogTrans();

        public UploadTaskTrans UploadTaskTrans { get; } = new UploadTaskTrans();

        public DownloadTaskTrans DownloadTaskTrans { get; } = new DownloadTaskTrans();

        public TransferCompleteCloudTaskTrans TransferCompleteCloudTaskTrans { get; } = new TransferCompleteCloudTaskTrans();

        /// <summary>
        /// 等待未完成的写入后关闭数据库连接
        /// </summary>
        public Task Destory()
        {
            return SQLiteDBHelper.Instance.Close();
        }
    }
}
