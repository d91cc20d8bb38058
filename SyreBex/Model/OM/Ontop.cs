using System.Collections.Generic;

namespace SyreBex.Model.OM
{
    /// <summary>
    /// 顶部横幅。content 为通知语言表 (NoticeLanguage) 中的键
    /// </summary>
    public class Ontop
    {
        /// <summary>
        /// 显示横幅的页面，例如 "Home"
        /// </summary>
        public List<string> showPages { get; set; }

        /// <summary>
        /// 横幅文字的键
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 点击横幅的跳转
        /// </summary>
        public Goto @goto { get; set; }
    }
}
