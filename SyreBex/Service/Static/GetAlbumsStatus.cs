using System;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 相册状态的提示
    /// </summary>
    public static class GetAlbumsStatus
    {
        /// <summary>
        /// 提示在此删除照片会同时从云端删除；参数为是否在登录时
        /// </summary>
        public static event Action<bool> ShowAlbumDeleteInfo;
    }
}
