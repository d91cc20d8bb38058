namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 顶部横幅可显示的页面，名称与通知配置 showPages 中的页面名一致
    /// </summary>
    public enum TopBannerPages
    {
        Home
    }
}
