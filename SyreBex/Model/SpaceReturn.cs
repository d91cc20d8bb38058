namespace SyreBex.Model
{
    /// <summary>
    /// 空间查询的结果: the server's figures (UserSpaceInfo) as the header and the space query hand
    /// them on; allSpace is the total under the name these callers use.
    /// </summary>
    public class SpaceReturn : UserSpaceInfo
    {
        /// <summary>
        /// 总空间
        /// </summary>
        public long allSpace
        {
            get { return allStorage; }
            set { allStorage = value; }
        }
    }
}
