
/*
 * Body of an update report: an operation type string plus a nested UpdateLogInfo with device,
 * client and version details. Both levels are plain get/set wrappers over private fields, with
 * lower-case public names and no validation. updateLog stays null until a caller assigns one, so
 * until then the report holds only operateType.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 无更新日志体
    /// </summary>
    public class UpdateReportLog
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        private string _operateType;

        /// <summary>
        /// Free text; nothing here restricts it to a fixed set of values.
        /// </summary>
        public string operateType
        {
            get { return _operateType; }
            set { _operateType = value; }
        }

        /// <summary>
        /// 日志详情
        /// </summary>
        private UpdateLogInfo _updateLog;

        /// <summary>
        /// 日志详情内部类
        /// </summary>
        public class UpdateLogInfo
        {
            /// <summary>
            /// 设备Id
            /// </summary>
            private string _deviceId;

            /// <summary>
            /// deviceId and udid are separate fields; neither is derived from the other here.
            /// </summary>
            public string deviceId
            {
                get { return _deviceId; }
                set { _deviceId = value; }
            }

            /// <summary>
            /// 设备udid
            /// </summary>
            private string _udid;

            public string udid
            {
                get { return _udid; }
                set { _udid = value; }
            }

            /// <summary>
            /// 客户端版本号
            /// </summary>
            private string _clientversion;

            /// <summary>
            /// Client version and versionID are both strings; no format is checked.
            /// </summary>
            public string clientversion
            {
                get { return _clientversion; }
                set { _clientversion = value; }
            }

            /// <summary>
            /// 客户端升级版本ID
            /// </summary>
            private string _versionID;

            public string versionID
            {
                get { return _versionID; }
                set { _versionID = value; }
            }

            /// <summary>
            /// 升级版本描述
            /// </summary>
            private string _descinfo;

            public string descinfo
            {
                get { return _descinfo; }
                set { _descinfo = value; }
            }

            /// <summary>
            /// 操作记录Id
            /// </summary>
            private string _appid;

            public string appid
            {
                get { return _appid; }
                set { _appid = value; }
            }

            /// <summary>
            /// 设备名称
            /// </summary>
            private string _deviceName;

            public string deviceName
            {
                get { return _deviceName; }
                set { _deviceName = value; }
            } 

            /// <summary>
            /// 下载时长
            /// </summary>
            private string _totalTime;

            /// <summary>
            /// The duration is a string, so whatever builds the report decides its unit and format.
            /// </summary>
            public string totalTime
            {
                get { return _totalTime; }
                set { _totalTime = value; }
            } 
        }

        /// <summary>
        /// The nested type is public and is referenced from outside as
        /// UpdateReportLog.UpdateLogInfo; its backing field is declared above the class but exposed
        /// here.
        /// </summary>
        public UpdateLogInfo updateLog
        {
            get { return _updateLog; }
            set { _updateLog = value; }
        }
    }
}
