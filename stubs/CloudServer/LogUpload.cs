namespace CloudStub
{
    /// <summary>
    /// A log upload the server handed out an address for: the announced file and, once put, its bytes.
    /// </summary>
    public class LogUpload
    {
        public string Id { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// Null until the file has been put.
        /// </summary>
        public byte[] Content { get; set; }
    }
}
