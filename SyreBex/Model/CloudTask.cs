/*
 * Abstract base for transfer tasks, holding a file's names, ids, paths, size, progress, status,
 * timing and flags, all bindable through SetProperty except RelativePath and OldPosition. Progress
 * and speed are linked: while OldPosition is 0, each Position assignment copies into it, and each
 * later OldPosition assignment that does not go backwards sets Speed to the amount advanced since
 * the previous one. Status changes made while the task is Running are written to the trace log
 * before the new status is stored.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.Model
{
    /// <summary>
    /// 传输任务基类
    /// </summary>
    public abstract class CloudTask : BaseModel
    {
        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value); }
        }

        private string relativePath;
        public string RelativePath
        {
            get { return relativePath; }
            // Assigned without SetProperty, so bindings are not told when it changes.
            set { relativePath = value; }
        }

        private string _albumId;
        public string AlbumId
        {
            get { return _albumId; }
            set { SetProperty(ref _albumId, value); }
        }

        private string _fileId;
        public string FileId
        {
            get { return _fileId; }
            set { SetProperty(ref _fileId, value); }
        }

        private string _uniqueId;
        public string UniqueId
        {
            get { return _uniqueId; }
            set { SetProperty(ref _uniqueId, value); }
        }

        private long _totalLength;
        public long TotalLength
        {
            get { return _totalLength; }
            set { SetProperty(ref _totalLength, value); }
        }

        private long _speed;
        public long Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value); }
        }

        private long _oldPosition;
        /// <summary>
        /// Example: assigning 1000, then 1600, then 400 from a start of 0 gives no Speed change,
        /// then Speed 600, then no Speed change. The first sample only records a baseline, and a
        /// value below the previous one just resets the baseline.
        /// </summary>
        public virtual long OldPosition
        {
            get { return _oldPosition; }
            set
            {
                if (_oldPosition != 0 && value >= _oldPosition)
                {
                    Speed = value - _oldPosition;
                }
                _oldPosition = value;
            }
        }

        private long _position;
        public long Position
        {
            get { return _position; }
            set
            {
                // SetProperty runs first, and OldPosition is only seeded while it is still 0;
                // after that Position no longer moves OldPosition, so Speed changes only when
                // something assigns OldPosition directly.
                SetProperty(ref _position, value);
                if (OldPosition == 0)
                {
                    OldPosition = value;
                }
            }
        }

        private string _localPath;
        public string LocalPath
        {
            get { return _localPath; }
            set { SetProperty(ref _localPath, value); }
        }

        private string _originalFileLocalPath;
        public string OriginalFileLocalPath
        {
            get { return _originalFileLocalPath; }
            set { SetProperty(ref _originalFileLocalPath, value); }
        }

        private string _serverPath;
        public string ServerPath
        {
            get { return _serverPath; }
            set { SetProperty(ref _serverPath, value); }
        }

        /// <summary>
        /// A new task starts as Waiting.
        /// </summary>
        private TaskStatus _taskStatus = TaskStatus.Waiting;
        public TaskStatus TaskStatus
        {
            get { return _taskStatus; }
            set
            {
                // Checks the status before SetProperty stores the new one, so only transitions out
                // of Running are logged, in the form TaskType:Id old->new; a Running-to-Running
                // assignment is logged too.
                if (_taskStatus == TaskStatus.Running)
                {
                    LogHelper.WriteTraceLog(TaskType.ToString() + ":" + Id + " " + _taskStatus + "->" + value);
                }
                SetProperty(ref _taskStatus, value);
            }
        }

        private TaskType _taskType;
        public TaskType TaskType
        {
            get { return _taskType; }
            set { SetProperty(ref _taskType, value); }
        }

        private DateTime _startTime;
        public DateTime StartTime
        {
            get { return _startTime; }
            set { SetProperty(ref _startTime, value); }
        }

        private DateTime _endTime;
        public DateTime EndTime
        {
            get { return _endTime; }
            set { SetProperty(ref _endTime, value); }
        }

        private double _realTime;
        public double RealTime
        {
            get { return _realTime; }
            set { SetProperty(ref _realTime, value); }
        }

        private int isFastUpload;
        public int IsFastUpload
        {
            get { return isFastUpload; }
            set { SetProperty(ref isFastUpload, value); }
        }

        private string _transferId;
        public string TransferId
        {
            get { return _transferId; }
            set { SetProperty(ref _transferId, value); }
        }

        private bool isLocalFileDownload;
        public bool IsLocalFileDownload
        {
            get { return isLocalFileDownload; }
            set { SetProperty(ref isLocalFileDownload, value); }
        }

        /// <summary>
        /// Nested event data carrying an UpLogType status in a public readonly field set by the
        /// constructor; SqliteEventHandler is the matching delegate shape.
        /// </summary>
        public class SqliteEventArgs : EventArgs
        {
            public readonly UpLogType _status;

            public SqliteEventArgs(UpLogType status)
            {
                _status = status;
            }
        }

        public delegate void SqliteEventHandler(object sender, SqliteEventArgs e);
    }
}
