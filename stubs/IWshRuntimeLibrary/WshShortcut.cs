namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Stand-in for a shortcut (.lnk): the fields the caller sets and reads.
    /// </summary>
    public class WshShortcut
    {
        public string TargetPath { get; set; } = string.Empty;

        public string Arguments { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string WorkingDirectory { get; set; } = string.Empty;

        public string IconLocation { get; set; } = string.Empty;

        /// <summary>
        /// 1: a normal window.
        /// </summary>
        public int WindowStyle { get; set; }

        /// <summary>
        /// Writes nothing: the stand-in creates no shortcut file.
        /// </summary>
        public void Save()
        {
        }
    }
}
