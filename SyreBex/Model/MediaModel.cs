/*
 * Video playback data; these auto-properties raise no change notification despite the bindable
 * base.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 视频播放界面用到的所有属性
    /// </summary>
    public class MediaModel : BindableBase
    {

        public string filename { get; set; }
        public string fileurl { get; set; }
        public string serverPath { get; set; }
    }
}
