namespace SyreBex.Model.OM
{
    /// <summary>
    /// 通知详情的操作按钮样式（运营配置 operButtons 下发）
    /// </summary>
    public enum ButtonStyle
    {
    }
}
