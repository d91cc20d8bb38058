namespace CefSharp
{
    /// <summary>
    /// Stand-in for the engine's global entry point: the global cookie store and shutdown.
    /// </summary>
    public static class Cef
    {
        private static CookieManager globalCookieManager = new CookieManager();

        /// <summary>
        /// The cookie store shared by every browser that has no store of its own.
        /// </summary>
        public static ICookieManager GetGlobalCookieManager()
        {
            return globalCookieManager;
        }

        /// <summary>
        /// Ends the engine: what it held (the global cookies) is released.
        /// </summary>
        public static void Shutdown()
        {
            globalCookieManager = new CookieManager();
        }
    }
}
