namespace SyreBex.Common.Enum
{
    /// <summary>
    /// CloudPhoto is 0 and is the default of an unset field. Drive is 1.
    /// </summary>
    public enum KeyUUidType
    {
        CloudPhoto,
        Drive,

        /// <summary>
        /// 图库密钥，即 CloudPhoto
        /// </summary>
        CloudphotoKey = CloudPhoto,

        /// <summary>
        /// 云盘（保险箱）密钥，即 Drive：drive downloads and /drive/ fek updates use it
        /// </summary>
        SafeboxKey = Drive
    }
}
