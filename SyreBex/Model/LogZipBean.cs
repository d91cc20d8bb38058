/*
 * Name and URL pair for a zipped log in feedback submission.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 提交反馈界面压缩包的Bean
    /// </summary>
    public class LogZipBean
    {
        public string filename { get; set; }
        public string url { get; set; }
    }
}
