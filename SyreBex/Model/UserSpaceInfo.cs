namespace SyreBex.Model
{
    /// <summary>
    /// Cloud space of the user as the server last reported it, in bytes. Both values stay 0 until
    /// the first answer arrives.
    /// </summary>
    public class UserSpaceInfo
    {
        /// <summary>
        /// 总空间
        /// </summary>
        public long allStorage { get; set; }

        /// <summary>
        /// 已用空间
        /// </summary>
        public long usedSpace { get; set; }
    }
}
