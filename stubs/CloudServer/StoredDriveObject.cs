namespace CloudStub
{
    /// <summary>
    /// One slice of a drive file: announced by uploadStart, its content (as the client encrypted it)
    /// put to the storage address, confirmed by uploadComplete.
    /// </summary>
    public class StoredDriveObject
    {
        public string Id { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Plain length of the slice.
        /// </summary>
        public long Length { get; set; }

        public string SyncKey { get; set; }

        public string Time { get; set; }

        /// <summary>
        /// Token the storage address requires in the x-obs-token header.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// SHA-256 (hex) of the content the client announced when asking for the upload address.
        /// </summary>
        public string ContentSha256 { get; set; }

        /// <summary>
        /// The stored content, null until put.
        /// </summary>
        public byte[] Data { get; set; }

        public bool Confirmed { get; set; }

        /// <summary>
        /// File id reserved with generateIds and given to uploadStart, if any.
        /// </summary>
        public string FileId { get; set; }
    }
}
