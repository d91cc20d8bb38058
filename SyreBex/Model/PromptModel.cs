/*
 * Carries the four strings a prompt dialog shows. It can be built empty and filled through
 * setters, or filled at once through the four-argument constructor.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 提示框内容：标题、正文和两个按钮的文字
    /// </summary>
    public class PromptModel
    {
        public PromptModel()
        {
        }

        /// <summary>
        /// Arguments go in order to Caption, Text, BtnOkContent and BtnCancelContent, and null
        /// values are stored as given with no check.
        /// </summary>
        public PromptModel(string caption, string text, string btnOkContent, string btnCancelContent)
        {
            Caption = caption;
            Text = text;
            BtnOkContent = btnOkContent;
            BtnCancelContent = btnCancelContent;
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 正文
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 确定按钮文字
        /// </summary>
        public string BtnOkContent { get; set; }

        /// <summary>
        /// 取消按钮文字
        /// </summary>
        public string BtnCancelContent { get; set; }
    }
}
