namespace CefSharp
{
    /// <summary>
    /// A cookie as the stand-in engine stores it.
    /// </summary>
    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }

        public string Path { get; set; }
    }
}
