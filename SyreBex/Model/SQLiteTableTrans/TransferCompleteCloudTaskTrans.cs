/*
 * Binds CloudTaskTrans to the TransferCompleteCloudTask table and uses the base mapping without
 * ServerPath.
 */
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// TransferCompleteCloudTask 表的转换
    /// </summary>
    public class TransferCompleteCloudTaskTrans : CloudTaskTrans<TransferCompleteCloudTask>
    {
        protected override string TableName
        {
            get { return "TransferCompleteCloudTask"; }
        }
    }
}
