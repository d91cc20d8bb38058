namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Stand-in for the shell object.
    /// </summary>
    public class WshShell : IWshShell
    {
        /// <summary>
        /// A shortcut at this path with empty fields: the stand-in reads no .lnk file.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut();
        }
    }
}
