/*
 * Lists the PIM-DS queries, each with an explicit value, the PCSSync upload-log category and its
 * own interface path. The first five ask for per-category counts under /Statistic paths. The last
 * one goes to the recycle-bin query path instead.
 */
using SyreBex.Common.Enum;
using SyreBex.Interface;
using SyreBex.Model;

namespace SyreBex.Service
{
    /// <summary>
    /// PIM-DS请求类别
    /// </summary>
    public enum PIMDSType
    {
        /// <summary>
        /// Values are written out, so reordering members leaves each numeric value unchanged.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Contact")]
        QueryContactCount = 0,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Calendar")]
        QueryCalendarCount = 1,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Wlan")]
        QueryWlanCount = 2,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Notepad")]
        QueryNotepadCount = 3,

        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Browser")]
        QueryBrowserCount = 4,

        /// <summary>
        /// This is the only member whose path is outside /Statistic.
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PCSSync)]
        [InterfaceDescriptionType(InterfaceAddress = "/recyclebin/query")]
        QueryRecyContact = 5,
    }
}
