/*
 * Binds CloudTaskTrans to the UploadTask table and turns on ServerPath, so that column is read,
 * bound and updated.
 */
using SyreBex.Model.SqlTable.Main;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// UploadTask 表的转换，带 ServerPath 列
    /// </summary>
    public class UploadTaskTrans : CloudTaskTrans<UploadTask>
    {
        protected override string TableName
        {
            get { return "UploadTask"; }
        }

        protected override bool HasServerPath
        {
            get { return true; }
        }

        /// <summary>
        /// 按任务类型和 TransferId 删除一行的参数
        /// </summary>
        public SQLiteParameter[] DeleteSQLParameter(int taskType, string transferId)
        {
            // The values are bound by name, so the delete statement has to use @TaskType and
            // @TransferId.
            return new[]
            {
                new SQLiteParameter("@TaskType", taskType),
                new SQLiteParameter("@TransferId", transferId)
            };
        }
    }
}
