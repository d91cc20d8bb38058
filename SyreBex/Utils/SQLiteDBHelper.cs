/*
 * Keeps one lazily opened SQLite connection and runs every statement on it through a chain of
 * thread-pool tasks. Each public method wraps its work in a delegate for Enqueue, which appends it
 * after the last queued task, and the synchronous methods block on that task. The connection is
 * opened and the tables are created by CreateCommand when the first queued statement runs. Close
 * queues disposal, so later statements reopen the connection. Exceptions never leave a queued
 * delegate: each is logged and replaced by that method's failure value.
 */
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Utils
{
    /// <summary>
    /// 本地数据库。所有语句在同一连接上按提交顺序依次执行，所以不等待的异步写入也按顺序生效。
    /// 语句出错时写错误日志：读取返回 null（数值为 0），写入返回 -1。
    /// </summary>
    public class SQLiteDBHelper
    {
        /// <summary>
        /// 首次打开时建表
        /// </summary>
        private const string CreateSQL = @"
CREATE TABLE IF NOT EXISTS UserProperties (Key VARCHAR PRIMARY KEY NOT NULL, Value VARCHAR);
CREATE TABLE IF NOT EXISTS Album (AlbumId VARCHAR PRIMARY KEY NOT NULL, AlbumName VARCHAR, CreateTime INTEGER, Lpath VARCHAR,
    AlbumType VARCHAR, Operation VARCHAR, IsDelete INTEGER, Expand VARCHAR);
CREATE TABLE IF NOT EXISTS AlbumLocalOperation (AlbumId VARCHAR, AlbumName VARCHAR, CreateTime INTEGER, Lpath VARCHAR,
    AlbumType VARCHAR, Operation VARCHAR);
CREATE TABLE IF NOT EXISTS AlbumLocalVersion (AlbumVersion VARCHAR PRIMARY KEY NOT NULL, AlbumListVersion VARCHAR,
    LatestVersion INTEGER, ClearVersion VARCHAR, UpdateTime INTEGER, HasDownAll INTEGER, TempVersion INTEGER, Cursor VARCHAR,
    RecyCursor VARCHAR, BriefingTime INTEGER, SyncToken VARCHAR, CloudPhotoVersion VARCHAR, FileCursor VARCHAR);
CREATE TABLE IF NOT EXISTS GalleryFile (UniqueId VARCHAR PRIMARY KEY NOT NULL, FileId VARCHAR, AlbumId VARCHAR, FileName VARCHAR,
    FileType INTEGER, Hash VARCHAR, Size INTEGER, CreateTime INTEGER, FirstUpdateTime INTEGER, OperateTime INTEGER,
    ThumbFileId VARCHAR, LcdFileId VARCHAR, VideoThumbId VARCHAR, RecycleAlbumId VARCHAR, RecycleTime INTEGER, Guid VARCHAR,
    Expand VARCHAR, GalleryState INTEGER, IsLocalUpload INTEGER, LocalUploadTime INTEGER, OriginalAlbumId VARCHAR,
    Offset INTEGER, LocalPath VARCHAR, CoverUniqueId VARCHAR, ContinuousType INTEGER, ContinuousName VARCHAR,
    IsFavorite INTEGER, CheckSumn VARCHAR, VideoDownloadLocalPath VARCHAR, PictureMetadata VARCHAR, VideoMetadata VARCHAR);
CREATE TABLE IF NOT EXISTS UploadTask (Id INTEGER PRIMARY KEY AUTOINCREMENT, FileName VARCHAR, RelativePath VARCHAR,
    AlbumId VARCHAR, FileId VARCHAR, UniqueId VARCHAR, TotalLength INTEGER, Speed INTEGER, OldPosition INTEGER,
    Position INTEGER, LocalPath VARCHAR, OriginalFileLocalPath VARCHAR, TaskStatus INTEGER, TaskType INTEGER,
    StartTime DATETIME, EndTime DATETIME, RealTime REAL, IsFastUpload INTEGER, TransferId VARCHAR,
    IsLocalFileDownload INTEGER, ServerPath VARCHAR);
CREATE TABLE IF NOT EXISTS DownloadTask (Id INTEGER PRIMARY KEY AUTOINCREMENT, FileName VARCHAR, RelativePath VARCHAR,
    AlbumId VARCHAR, FileId VARCHAR, UniqueId VARCHAR, TotalLength INTEGER, Speed INTEGER, OldPosition INTEGER,
    Position INTEGER, LocalPath VARCHAR, OriginalFileLocalPath VARCHAR, TaskStatus INTEGER, TaskType INTEGER,
    StartTime DATETIME, EndTime DATETIME, RealTime REAL, IsFastUpload INTEGER, TransferId VARCHAR,
    IsLocalFileDownload INTEGER);
CREATE TABLE IF NOT EXISTS TransferCompleteCloudTask (Id INTEGER PRIMARY KEY AUTOINCREMENT, FileName VARCHAR,
    RelativePath VARCHAR, AlbumId VARCHAR, FileId VARCHAR, UniqueId VARCHAR, TotalLength INTEGER, Speed INTEGER,
    OldPosition INTEGER, Position INTEGER, LocalPath VARCHAR, OriginalFileLocalPath VARCHAR, TaskStatus INTEGER,
    TaskType INTEGER, StartTime DATETIME, EndTime DATETIME, RealTime REAL, IsFastUpload INTEGER, TransferId VARCHAR,
    IsLocalFileDownload INTEGER);
CREATE TABLE IF NOT EXISTS UserLog (Id INTEGER PRIMARY KEY AUTOINCREMENT, Time VARCHAR, [Action] VARCHAR, UserId VARCHAR,
    DevId VARCHAR, Code VARCHAR, Info VARCHAR, Extend VARCHAR, TraceId VARCHAR, UseTime INTEGER, StartTime VARCHAR,
    Model VARCHAR, Romversion VARCHAR, Appversion VARCHAR, Reqsize INTEGER, Rspsize INTEGER, Logversion VARCHAR,
    TraceEndFlag INTEGER, IsMaintenanceLog INTEGER, OprType VARCHAR, ResidenceTime INTEGER, NextModule VARCHAR,
    Actiontype INTEGER, CurModule VARCHAR);";

        /// <summary>
        /// Guards the lazy creation of the shared instance.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static SQLiteDBHelper instance;
        /// <summary>
        /// Makes reading and replacing queue a single step, so two callers can never chain onto the
        /// same task and run side by side on the connection.
        /// </summary>
        private readonly object queueLock = new object();
        /// <summary>
        /// The tail of the statement chain. It starts as a finished task, so the first statement
        /// runs at once.
        /// </summary>
        private Task queue = Task.FromResult(0);
        /// <summary>
        /// Used only inside queued delegates, which run one after another. It is null before the
        /// first statement and after Close.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// 数据库文件，为空时用用户数据目录下的 SyreBex.db；打开前设置才生效
        /// </summary>
        public static string DataBasePath { get; set; }

        /// <summary>
        /// Created on first access under instanceLock, so every caller shares one queue and one
        /// connection.
        /// </summary>
        public static SQLiteDBHelper Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new SQLiteDBHelper();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Blocks until this statement and every statement queued before it have run, then returns
        /// the affected row count, or -1 on failure.
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQueryAsync(sql).GetAwaiter().GetResult();
        }

        public Task<int> ExecuteNonQueryAsync(string sql, SQLiteParameter[] parameters = null)
        {
            return Enqueue(() =>
            {
                using (var command = CreateCommand(sql, parameters))
                {
                    return command.ExecuteNonQuery();
                }
            }, -1);
        }

        public Task<int> ExecuteUpdateAsync(string sql, SQLiteParameter[] parameters)
        {
            // Same rules as ExecuteNonQueryAsync: the affected row count, or -1 on error.
            return ExecuteNonQueryAsync(sql, parameters);
        }

        /// <summary>
        /// 按对象生成的更新语句更新，参数来自 trans
        /// </summary>
        public int UpdateObject<T>(T item, ITransObject<T> trans)
        {
            // Runs the update as a one-item batch in its own transaction, blocks until it is done,
            // and returns the changed row count or -1.
            return FastExecuteItemAsync(trans.TransToUpdateSQL(item), item, trans).GetAwaiter().GetResult();
        }

        public DataTable ExecuteDataTable(string sql)
        {
            // Returns null rather than an empty table when the query fails.
            return Enqueue(() =>
            {
                using (var command = CreateCommand(sql, null))
                using (var reader = command.ExecuteReader())
                {
                    var table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Every column is typed object so that values of any SQLite storage class
                        // fit, and a NULL cell is stored as DBNull.
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    return table;
                }
            }, null).GetAwaiter().GetResult();
        }

        public List<T> ExecuteReaderList<T>(string sql, ITransObject<T> trans, SQLiteParameter[] parameters = null)
        {
            return ExecuteReaderListAsync(sql, trans, parameters).GetAwaiter().GetResult();
        }

        public Task<List<T>> ExecuteReaderListAsync<T>(string sql, ITransObject<T> trans, SQLiteParameter[] parameters = null)
        {
            // On failure the rows read so far are dropped and the task's result is null.
            return Enqueue(() =>
            {
                var list = new List<T>();
                using (var command = CreateCommand(sql, parameters))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // trans reads only the current row. If it called Read itself, rows would
                        // be skipped.
                        list.Add(trans.TransToObject(reader));
                    }
                }
                return list;
            }, null);
        }

        /// <summary>
        /// 在一个事务里对每个对象执行一次语句，参数来自 trans
        /// </summary>
        public Task<int> FastExecuteListAsync<T>(string sql, IEnumerable<T> items, ITransObject<T> trans)
        {
            // The task's result is the total rows changed, or -1 if any item failed.
            return Enqueue(() =>
            {
                int count = 0;
                using (var command = CreateCommand(sql, null))
                using (var transaction = connection.BeginTransaction())
                {
                    command.Transaction = transaction;
                    // items is enumerated only when the queued delegate runs, so changes made to
                    // it before then are seen.
                    foreach (var item in items)
                    {
                        // One command is reused for every item, so the previous item's parameters
                        // are removed first.
                        command.Parameters.Clear();
                        command.Parameters.AddRange(trans.TransToParameter(item));
                        // Adds up the rows each run changed: three one-row inserts give 3. Empty
                        // items commit an empty transaction and give 0.
                        count += command.ExecuteNonQuery();
                    }
                    // When an item throws, this Commit is skipped and disposing the uncommitted
                    // transaction rolls back the earlier items, so the batch applies all or
                    // nothing.
                    transaction.Commit();
                }
                return count;
            }, -1);
        }

        public Task<int> FastExecuteItemAsync<T>(string sql, T item, ITransObject<T> trans)
        {
            // Wraps the one item in an array so a single row gets the same transaction and
            // counting as a batch.
            return FastExecuteListAsync(sql, new[] { item }, trans);
        }

        public Task<int> CountReaderAsync(string sql)
        {
            // Convert.ToInt32 turns the null that Scalar returns for no row or a NULL cell into 0,
            // so 0 stands for no value as well as for failure.
            return Enqueue(() => Convert.ToInt32(Scalar(sql)), 0);
        }

        public Task<long> longReaderAsync(string sql)
        {
            // Same rules as CountReaderAsync: no value, NULL or failure all give 0.
            return Enqueue(() => Convert.ToInt64(Scalar(sql)), 0);
        }

        /// <summary>
        /// 第一行第一列的文本，没有值时为空串
        /// </summary>
        public string StringReader(string sql)
        {
            // Convert.ToString turns a null scalar into an empty string, so only a failed query
            // returns null.
            return Enqueue(() => Convert.ToString(Scalar(sql)), null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 等待已提交的语句执行完后关闭连接，之后再用时重新打开
        /// </summary>
        public Task Close()
        {
            // Queued like any statement, so statements submitted earlier finish first. The next
            // statement reopens the connection through CreateCommand.
            return Enqueue(() =>
            {
                if (connection != null)
                {
                    connection.Dispose();
                    connection = null;
                }
                return 0;
            }, 0);
        }

        private object Scalar(string sql)
        {
            using (var command = CreateCommand(sql, null))
            {
                var value = command.ExecuteScalar();
                // Mapping DBNull to null lets the Convert calls above return 0 or an empty string
                // for a NULL cell.
                return value is DBNull ? null : value;
            }
        }

        /// <summary>
        /// With TaskContinuationOptions.None a continuation runs whatever the previous task's
        /// outcome was. Each delegate also catches its own exceptions, so no task in the chain
        /// faults and one failure never blocks later statements.
        /// </summary>
        private Task<T> Enqueue<T>(Func<T> work, T failed)
        {
            lock (queueLock)
            {
                var task = queue.ContinueWith(t =>
                {
                    try
                    {
                        return work();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex);
                        return failed;
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                queue = task;
                return task;
            }
        }

        private SQLiteCommand CreateCommand(string sql, SQLiteParameter[] parameters)
        {
            if (connection == null)
            {
                // DataBasePath is read only here, when a connection is opened, so a change made
                // later waits until after the next Close.
                string path = DataBasePath ?? Path.Combine(FileHelper.UserLocalPath, "SyreBex.db");
                // GetFullPath resolves a relative path first, so GetDirectoryName always has a
                // folder to create. CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                var opened = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ToString());
                opened.Open();
                // CREATE TABLE IF NOT EXISTS leaves existing tables as they are, columns included,
                // so running this on every open is harmless.
                using (var create = new SQLiteCommand(CreateSQL, opened))
                {
                    create.ExecuteNonQuery();
                }
                // Set only after the tables exist, so a failure to open leaves the field null and
                // the next statement tries again.
                connection = opened;
            }
            var command = new SQLiteCommand(sql, connection);
            if (parameters != null)
            {
                // FastExecuteListAsync passes null here and adds its parameters item by item.
                command.Parameters.AddRange(parameters);
            }
            return command;
        }
    }
}
