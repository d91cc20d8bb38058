namespace CloudStub
{
    /// <summary>
    /// The client version the update server offers: its number and its installer (never forced).
    /// </summary>
    public class ClientRelease
    {
        public string Version { get; set; }

        /// <summary>
        /// The installer's file name, the last part of its download address.
        /// </summary>
        public string FileName { get; set; }

        public byte[] Installer { get; set; }
    }
}
