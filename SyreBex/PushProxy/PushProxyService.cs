namespace PushProxy
{
    /// <summary>
    /// Stand-in for the push SDK through which the sync engine subscribes to server pushes. No push
    /// service is installed with this program, so no device has a push token: GetToken answers
    /// null, which the callers send on as an empty token.
    /// </summary>
    public class PushProxyService
    {
        private static readonly PushProxyService instance = new PushProxyService();

        private PushProxyService()
        {
        }

        public static PushProxyService GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The push token of the device with the given id, null when it has none.
        /// </summary>
        public string GetToken(string deviceId)
        {
            return null;
        }
    }
}
