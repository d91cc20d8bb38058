namespace SyreBex.Interface
{
    /// <summary>
    /// 音频播放
    /// </summary>
    public interface ISoundPlayManager
    {
        /// <summary>
        /// 停止播放
        /// </summary>
        void End();
    }
}
