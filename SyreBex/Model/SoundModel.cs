/*
 * Carries one sound entry as plain auto-properties: mostly strings, with int counts for
 * directories and files and an int s_index.
 */
namespace SyreBex.Model
{
    public class SoundModel
    {
        /// <summary>
        /// Times and size are kept as strings, so any numeric or date parsing happens wherever they
        /// are read.
        /// </summary>
        public string accessTime { get; set; }
        public string acl { get; set; }
        public string createTime { get; set; }
        public string dbank_srcpath { get; set; }
        public int dirCount { get; set; }
        public int fileCount { get; set; }
        public string md5 { get; set; }
        public string merge { get; set; }
        public string modifyTime { get; set; }
        public string name { get; set; }
        public string revisions { get; set; }
        public string sig { get; set; }
        public string size { get; set; }
        public string space { get; set; }
        public string sslUrl { get; set; }
        public string ts { get; set; }
        public string type { get; set; }
        public string url { get; set; }
        public string playStatus { get; set; }
        public string fullpath { get; set; }
        public int s_index { get; set; }
    }
}
