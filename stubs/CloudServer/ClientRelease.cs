namespace CloudStub
{
    /// <summary>
    /// The client version the update server offers: its number, whether it is forced, and its installer.
    /// </summary>
    public class ClientRelease
    {
        public string Version { get; set; }

        public string Description { get; set; }

        public bool Forced { get; set; }

        /// <summary>
        /// The installer's file name, the last part of its download address.
        /// </summary>
        public string FileName { get; set; }

        public byte[] Installer { get; set; }
    }
}
