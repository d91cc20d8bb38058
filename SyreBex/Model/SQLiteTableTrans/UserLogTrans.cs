/*
 * Converts UserLog rows for the UserLog table. Writes use InsertSQL or UpdateSQL together with the
 * array from TransToParameter, which fills a fresh set of 24 typed parameters from GetParamaters
 * by position. Reading, unlike the other converters here, goes by column index and covers only 18
 * values, Time through TraceEndFlag and then Id, so it depends on the SELECT listing its columns
 * in exactly that order. IsMaintenanceLog, OprType, ResidenceTime, NextModule, Actiontype and
 * CurModule are written but not read back, so loaded objects keep whatever a new UserLog holds for
 * them.
 */
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using System.Data;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    public class UserLogTrans : ITransObject<UserLog>
    {
        /// <summary>
        /// Id is not in the column list, and [Action] is bracket-quoted because ACTION is an SQLite
        /// keyword.
        /// </summary>
        public const string InsertSQL = @"INSERT INTO UserLog (
                                            Time, [Action], UserId, DevId, Code, Info, Extend, TraceId, UseTime, StartTime,
                                            Model, Romversion, Appversion, Reqsize, Rspsize, Logversion, TraceEndFlag,
                                            IsMaintenanceLog, OprType, ResidenceTime, NextModule, Actiontype, CurModule
                                            )
                                            VALUES (
                                            @Time, @Action, @UserId, @DevId, @Code, @Info, @Extend, @TraceId, @UseTime, @StartTime,
                                            @Model, @Romversion, @Appversion, @Reqsize, @Rspsize, @Logversion, @TraceEndFlag,
                                            @IsMaintenanceLog, @OprType, @ResidenceTime, @NextModule, @Actiontype, @CurModule
                                            );";

        public const string UpdateSQL = @"UPDATE UserLog
                                     SET   Time = @Time, [Action] = @Action, UserId = @UserId, DevId = @DevId, Code = @Code,
                                           Info = @Info, Extend = @Extend, TraceId = @TraceId, UseTime = @UseTime, StartTime = @StartTime,
                                           Model = @Model, Romversion = @Romversion, Appversion = @Appversion, Reqsize = @Reqsize,
                                           Rspsize = @Rspsize, Logversion = @Logversion, TraceEndFlag = @TraceEndFlag, IsMaintenanceLog = @IsMaintenanceLog,
                                           OprType = @OprType, ResidenceTime = @ResidenceTime, NextModule = @NextModule, Actiontype = @Actiontype,
                                           CurModule = @CurModule
                                     WHERE Id = @Id;";

        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[] {
                new SQLiteParameter("@Time", DbType.String),
                new SQLiteParameter("@Action", DbType.String),
                new SQLiteParameter("@UserId", DbType.String),
                new SQLiteParameter("@DevId", DbType.String),
                new SQLiteParameter("@Code", DbType.String),
                new SQLiteParameter("@Info", DbType.String),
                new SQLiteParameter("@Extend", DbType.String),
                new SQLiteParameter("@TraceId", DbType.String),
                new SQLiteParameter("@UseTime", DbType.Int64),
                new SQLiteParameter("@StartTime", DbType.String),
                new SQLiteParameter("@Model", DbType.String),
                new SQLiteParameter("@Romversion", DbType.String),
                new SQLiteParameter("@Appversion", DbType.String),
                new SQLiteParameter("@Reqsize", DbType.Int64),
                new SQLiteParameter("@Rspsize", DbType.Int64),
                new SQLiteParameter("@Logversion", DbType.String),
                new SQLiteParameter("@TraceEndFlag", DbType.Int32),
                new SQLiteParameter("@IsMaintenanceLog", DbType.Int32),
                new SQLiteParameter("@OprType", DbType.String),
                new SQLiteParameter("@ResidenceTime", DbType.Int64),
                new SQLiteParameter("@NextModule", DbType.String),
                new SQLiteParameter("@Actiontype", DbType.Int32),
                new SQLiteParameter("@CurModule", DbType.String),
                new SQLiteParameter("@Id", DbType.Int32)
            };
        }

        /// <summary>
        /// 按 BiLogHelper 查询的列顺序读取：Time … TraceEndFlag, Id
        /// </summary>
        public UserLog TransToObject(SQLiteDataReader reader)
        {
            // NULL text columns read as an empty string rather than null, and NULL integer columns
            // read as 0. Id at index 17 has no NULL check, so the query must return a non-null Id
            // in that position.
            return new UserLog()
            {
                Time = GetText(reader, 0),
                Action = GetText(reader, 1),
                UserId = GetText(reader, 2),
                DevId = GetText(reader, 3),
                Code = GetText(reader, 4),
                Info = GetText(reader, 5),
                Extend = GetText(reader, 6),
                TraceId = GetText(reader, 7),
                UseTime = reader.IsDBNull(8) ? 0 : reader.GetInt64(8),
                StartTime = GetText(reader, 9),
                Model = GetText(reader, 10),
                Romversion = GetText(reader, 11),
                Appversion = GetText(reader, 12),
                Reqsize = reader.IsDBNull(13) ? 0 : reader.GetInt64(13),
                Rspsize = reader.IsDBNull(14) ? 0 : reader.GetInt64(14),
                Logversion = GetText(reader, 15),
                TraceEndFlag = reader.IsDBNull(16) ? 0 : reader.GetInt32(16),
                Id = reader.GetInt32(17)
            };
        }

        public SQLiteParameter[] TransToParameter(UserLog log)
        {
            var Parameters = GetParamaters();
            Parameters[0].Value = log.Time;
            Parameters[1].Value = log.Action;
            Parameters[2].Value = log.UserId;
            Parameters[3].Value = log.DevId;
            Parameters[4].Value = log.Code;
            Parameters[5].Value = log.Info;
            Parameters[6].Value = log.Extend;
            Parameters[7].Value = log.TraceId;
            Parameters[8].Value = log.UseTime;
            Parameters[9].Value = log.StartTime;
            Parameters[10].Value = log.Model;
            Parameters[11].Value = log.Romversion;
            Parameters[12].Value = log.Appversion;
            Parameters[13].Value = log.Reqsize;
            Parameters[14].Value = log.Rspsize;
            Parameters[15].Value = log.Logversion;
            Parameters[16].Value = log.TraceEndFlag;
            Parameters[17].Value = log.IsMaintenanceLog;
            Parameters[18].Value = log.OprType;
            Parameters[19].Value = log.ResidenceTime;
            Parameters[20].Value = log.NextModule;
            Parameters[21].Value = log.Actiontype;
            Parameters[22].Value = log.CurModule;
            Parameters[23].Value = log.Id;
            return Parameters;
        }

        /// <summary>
        /// 更新语句，值为 TransToParameter 给出的参数
        /// </summary>
        public string TransToUpdateSQL(UserLog log)
        {
            // Returns the same text for every log, and the log's Id reaches the WHERE clause only
            // through the @Id parameter.
            return UpdateSQL;
        }

        /// <summary>
        /// Returns an empty string rather than null for NULL text, so every loaded text field is
        /// non-null.
        /// </summary>
        private static string GetText(SQLiteDataReader reader, int i)
        {
            return reader.IsDBNull(i) ? string.Empty : reader.GetString(i);
        }
    }
}
