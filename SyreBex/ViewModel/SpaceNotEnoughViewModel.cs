using SyreBex.Global;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 云空间不足提示: the space figures as they were when the prompt opened.
    /// </summary>
    public class SpaceNotEnoughViewModel
    {
        public SpaceNotEnoughViewModel()
        {
            HasUsed = ShareData.UsedSpace;
            AllStorage = ShareData.AllSpace;
        }

        /// <summary>
        /// 已用空间（字节）
        /// </summary>
        public long HasUsed { get; private set; }

        /// <summary>
        /// 总空间（字节）
        /// </summary>
        public long AllStorage { get; private set; }
    }
}
