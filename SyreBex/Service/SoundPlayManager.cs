using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;

namespace SyreBex.Service
{
    /// <summary>
    /// 音频播放: sounds play in the portal page; ending them is a call to the page through the
    /// main window (the "SoundEndPCCallCommand" message it registers).
    /// </summary>
    public class SoundPlayManager : ISoundPlayManager
    {
        public void End()
        {
            Messenger.Instance().Notify("SoundEndPCCallCommand", new PCCallPortalEventArgs(ModuleType.SoundRecording, "End", new object[0]));
        }
    }
}
