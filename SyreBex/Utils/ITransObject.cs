using System.Data.SQLite;

namespace SyreBex.Utils
{
    /// <summary>
    /// 表记录与对象之间的转换
    /// </summary>
    public interface ITransObject<T>
    {
        /// <summary>
        /// 读取当前行为对象
        /// </summary>
        T TransToObject(SQLiteDataReader reader);

        /// <summary>
        /// 对象转为插入语句的参数
        /// </summary>
        SQLiteParameter[] TransToParameter(T item);

        /// <summary>
        /// 对象转为更新语句，语句中的参数由 TransToParameter 给出
        /// </summary>
        string TransToUpdateSQL(T item);
    }
}
