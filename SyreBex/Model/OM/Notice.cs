namespace SyreBex.Model.OM
{
    /// <summary>
    /// 通知弹框。content 为通知语言表 (NoticeLanguage) 中的键
    /// </summary>
    public class Notice
    {
        /// <summary>
        /// 通知文字的键
        /// </summary>
        public string content { get; set; }
    }
}
