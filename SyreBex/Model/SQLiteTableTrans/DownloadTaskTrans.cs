/*
 * Binds CloudTaskTrans to the DownloadTask table, which has no ServerPath column, and adds the
 * parameters for deleting one download row.
 */
using SyreBex.Model.SqlTable.Main;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// DownloadTask 表的转换
    /// </summary>
    public class DownloadTaskTrans : CloudTaskTrans<DownloadTask>
    {
        protected override string TableName
        {
            get { return "DownloadTask"; }
        }

        /// <summary>
        /// 按任务类型、秒传标志、TransferId 和本地下载标志删除一行的参数
        /// </summary>
        public SQLiteParameter[] DeleteSQLParameter(int taskType, int isFastUpload, string transferId, int isLocalFileDownload)
        {
            // The values are bound by name, so the delete statement has to use @TaskType,
            // @IsFastUpload, @TransferId and @IsLocalFileDownload.
            return new[]
            {
                new SQLiteParameter("@TaskType", taskType),
                new SQLiteParameter("@IsFastUpload", isFastUpload),
                new SQLiteParameter("@TransferId", transferId),
                new SQLiteParameter("@IsLocalFileDownload", isLocalFileDownload)
            };
        }
    }
}
