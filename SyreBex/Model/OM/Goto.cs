namespace SyreBex.Model.OM
{
    /// <summary>
    /// 跳转目标
    /// </summary>
    public class Goto
    {
        /// <summary>
        /// 跳转地址
        /// </summary>
        public string uri { get; set; }
    }
}
