namespace SyreBex.Model.FamilyShare
{
    /// <summary>
    /// 云空间容量条中各分类（备份、云盘、图库、其他、家庭共享）的显示样式
    /// </summary>
    public enum SpaceControlTheme
    {
    }
}
