namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Stand-in for the shell object's interface: it opens shortcuts.
    /// </summary>
    public interface IWshShell
    {
        /// <summary>
        /// Opens the shortcut at this path (a WshShortcut), existing or not.
        /// </summary>
        object CreateShortcut(string pathLink);
    }
}
