using System.Collections.Generic;

namespace SyreBex.Model.OM
{
    /// <summary>
    /// 通知详情窗口。title 与 content 为通知语言表 (NoticeLanguage) 中的键
    /// </summary>
    public class Detail
    {
        /// <summary>
        /// 标题的键
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 正文的键
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 操作按钮
        /// </summary>
        public List<ButtonStyle> operButtons { get; set; }

        /// <summary>
        /// 详情链接，为空时不显示跳转按钮
        /// </summary>
        public string detailLink { get; set; }
    }
}
