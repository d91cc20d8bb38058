/*
 * Numbers the kinds of NSP request; some members carry an upload-log category and none carries an
 * interface path.
 */
using SyreBex.Common.Enum;
using SyreBex.Interface;

namespace SyreBex.Service
{
    /// <summary>
    /// nsp请求类别
    /// </summary>
    public enum NSPRequestType
    {
        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        GETSPACE = 0,

        [BaseUplogType(UpLogType = UpLogType.PCSUpLoad)]
        GETUPLOADADDRESS = 1,

        /// <summary>
        /// CREATEDICRECTORY and CreateMetaData share the folder-creation category, and NSPGETATTR
        /// and GETATTR share the download one.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSCreateFolder)]
        CREATEDICRECTORY = 2,

        /// <summary>
        /// COPY, DELETE and MOVE have no log-category attribute.
        /// </summary>
        COPY = 3,

        DELETE = 4,

        MOVE = 5,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        NSPGETATTR = 6,

        [BaseUplogType(UpLogType = UpLogType.PCSCreateFolder)]
        CreateMetaData = 7,

        [BaseUplogType(UpLogType = UpLogType.PCSDownload)]
        GETATTR = 8,
    }
}
