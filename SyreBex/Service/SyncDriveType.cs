/*
 * Defines a single sync-drive request kind, ChannelStop, tagged with the channel-stop log category
 * and path.
 */
using SyreBex.Common.Enum;
using SyreBex.Interface;

namespace SyreBex.Service
{
    public enum SyncDriveType
    {
        [BaseUplogType(UpLogType = UpLogType.PCSChannelStop)]
        [InterfaceDescriptionType(InterfaceAddress = "/drive/v1/channels/stop")]
        ChannelStop
    }
}
