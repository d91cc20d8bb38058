using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    /// <summary>
    /// A file in a user's drive, made by createComplete from its confirmed slices.
    /// </summary>
    public class StoredDriveFile
    {
        public string Id { get; set; }

        public string UserId { get; set; }

        public string FileName { get; set; }

        public string ParentFolder { get; set; }

        public long Size { get; set; }

        public string Sha256 { get; set; }

        public string Md5 { get; set; }

        public string MimeType { get; set; }

        public long SliceSize { get; set; }

        /// <summary>
        /// The slices in file order.
        /// </summary>
        public List<string> ObjectKeys { get; set; }

        /// <summary>
        /// The encrypted file keys as the client sent them.
        /// </summary>
        public JToken EncFekList { get; set; }
    }
}
