/*
 * Maps rows of the transfer task tables to CloudTask subclasses, and maps tasks back to SQL
 * parameters and an UPDATE statement. Subclasses only supply TableName and, for the upload table,
 * turn on HasServerPath, which adds the ServerPath column to reading, parameters and the update
 * together. TransToObject reads through three helpers that turn DBNull into null, 0 or
 * default(DateTime), so NULL columns don't break conversion. TransToParameter and TransToUpdateSQL
 * belong together: the statement names exactly the parameters the array carries, with TransferId
 * used as the key rather than as a column to set.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// 传输任务表（UploadTask、DownloadTask、TransferCompleteCloudTask）的转换：按列名读取 SELECT *，
    /// 插入参数为 @列名，更新按 TransferId 定位（新建任务插入后没有取回 Id）。
    /// 时间存为 "yyyy-MM-dd HH:mm:ss.fff" 文本，已完成列表按它分页比较。
    /// </summary>
    public abstract class CloudTaskTrans<T> : ITransObject<T> where T : CloudTask, new()
    {
        /// <summary>
        /// Keep this fixed-width and zero-padded, because text order only matches time order while
        /// every field has a fixed width.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// 表名
        /// </summary>
        protected abstract string TableName { get; }

        /// <summary>
        /// 表里是否有 ServerPath 列（只有 UploadTask 有）
        /// </summary>
        protected virtual bool HasServerPath
        {
            // The default is false, so the ServerPath column is neither read, bound nor updated.
            get { return false; }
        }

        /// <summary>
        /// Creates a fresh T and fills it by column name, so column order in the SELECT doesn't
        /// matter, but every named column has to be in the result.
        /// </summary>
        public T TransToObject(SQLiteDataReader reader)
        {
            var task = new T();
            // Id is read without a DBNull check, so the row must carry a non-null Id.
            task.Id = Convert.ToInt32(reader["Id"]);
            task.FileName = Text(reader, "FileName");
            task.RelativePath = Text(reader, "RelativePath");
            task.AlbumId = Text(reader, "AlbumId");
            task.FileId = Text(reader, "FileId");
            task.UniqueId = Text(reader, "UniqueId");
            task.TotalLength = Number(reader, "TotalLength");
            task.Speed = Number(reader, "Speed");
            task.OldPosition = Number(reader, "OldPosition");
            task.Position = Number(reader, "Position");
            task.LocalPath = Text(reader, "LocalPath");
            task.OriginalFileLocalPath = Text(reader, "OriginalFileLocalPath");
            // Enums are stored as integers, and an unknown number still casts without error to an
            // unnamed enum value.
            task.TaskStatus = (TaskStatus)Number(reader, "TaskStatus");
            task.TaskType = (TaskType)Number(reader, "TaskType");
            task.StartTime = Time(reader, "StartTime");
            task.EndTime = Time(reader, "EndTime");
            // RealTime is fractional, so it skips Number, which would turn it into a whole number.
            task.RealTime = reader["RealTime"] is DBNull ? 0 : Convert.ToDouble(reader["RealTime"]);
            // This stays an int rather than a bool, so stored values other than 0 and 1 pass
            // through unchanged.
            task.IsFastUpload = (int)Number(reader, "IsFastUpload");
            task.TransferId = Text(reader, "TransferId");
            // Any nonzero value reads as true, and TransToParameter writes it back as 1 or 0.
            task.IsLocalFileDownload = Number(reader, "IsLocalFileDownload") != 0;
            if (HasServerPath)
            {
                task.ServerPath = Text(reader, "ServerPath");
            }
            return task;
        }

        public SQLiteParameter[] TransToParameter(T task)
        {
            // Times become TimeFormat text, enums become ints and IsLocalFileDownload becomes 1 or
            // 0, while null strings are passed through as they are.
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@FileName", task.FileName),
                new SQLiteParameter("@RelativePath", task.RelativePath),
                new SQLiteParameter("@AlbumId", task.AlbumId),
                new SQLiteParameter("@FileId", task.FileId),
                new SQLiteParameter("@UniqueId", task.UniqueId),
                new SQLiteParameter("@TotalLength", task.TotalLength),
                new SQLiteParameter("@Speed", task.Speed),
                new SQLiteParameter("@OldPosition", task.OldPosition),
                new SQLiteParameter("@Position", task.Position),
                new SQLiteParameter("@LocalPath", task.LocalPath),
                new SQLiteParameter("@OriginalFileLocalPath", task.OriginalFileLocalPath),
                new SQLiteParameter("@TaskStatus", (int)task.TaskStatus),
                new SQLiteParameter("@TaskType", (int)task.TaskType),
                new SQLiteParameter("@StartTime", task.StartTime.ToString(TimeFormat)),
                new SQLiteParameter("@EndTime", task.EndTime.ToString(TimeFormat)),
                new SQLiteParameter("@RealTime", task.RealTime),
                new SQLiteParameter("@IsFastUpload", task.IsFastUpload),
                new SQLiteParameter("@TransferId", task.TransferId),
                new SQLiteParameter("@IsLocalFileDownload", task.IsLocalFileDownload ? 1 : 0)
            };
            // ServerPath is added only for tables that have the column, which matches the optional
            // SET clause in TransToUpdateSQL.
            if (HasServerPath)
            {
                parameters.Add(new SQLiteParameter("@ServerPath", task.ServerPath));
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// 更新语句，值为 TransToParameter 给出的参数
        /// </summary>
        public string TransToUpdateSQL(T task)
        {
            // The task argument isn't used, because only TableName and HasServerPath shape the
            // text. TransferId is matched rather than set, so this update can't change a task's
            // TransferId, and every row sharing that TransferId is updated.
            return "UPDATE " + TableName + " SET FileName = @FileName, RelativePath = @RelativePath, AlbumId = @AlbumId, FileId = @FileId, " +
                "UniqueId = @UniqueId, TotalLength = @TotalLength, Speed = @Speed, OldPosition = @OldPosition, Position = @Position, " +
                "LocalPath = @LocalPath, OriginalFileLocalPath = @OriginalFileLocalPath, TaskStatus = @TaskStatus, TaskType = @TaskType, " +
                "StartTime = @StartTime, EndTime = @EndTime, RealTime = @RealTime, IsFastUpload = @IsFastUpload, " +
                "IsLocalFileDownload = @IsLocalFileDownload" + (HasServerPath ? ", ServerPath = @ServerPath" : string.Empty) + " WHERE TransferId = @TransferId;";
        }

        /// <summary>
        /// Serves the nullable text columns, so a NULL reads back as null rather than as an empty
        /// string.
        /// </summary>
        private static string Text(SQLiteDataReader reader, string column)
        {
            object value = reader[column];
            return value is DBNull ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Serves the integer and enum columns, so a NULL status or type reads as enum value 0.
        /// </summary>
        private static long Number(SQLiteDataReader reader, string column)
        {
            object value = reader[column];
            return value is DBNull ? 0 : Convert.ToInt64(value);
        }

        /// <summary>
        /// A NULL becomes default(DateTime), which a later write stores as TimeFormat text rather
        /// than as NULL.
        /// </summary>
        private static DateTime Time(SQLiteDataReader reader, string column)
        {
            object value = reader[column];
            return value is DBNull ? default(DateTime) : Convert.ToDateTime(value);
        }
    }
}
