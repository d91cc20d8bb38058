using Newtonsoft.Json.Linq;

namespace CloudStub
{
    /// <summary>
    /// One upload received by a log collector, decompressed.
    /// </summary>
    public class LogBatch
    {
        /// <summary>
        /// The collector that took it: "hmshioperqrt" (operation logs) or "hmshimaintqrt" (BI logs).
        /// </summary>
        public string ServiceId { get; set; }

        /// <summary>
        /// The Request-Id HTTP header.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// The "header" object of the body.
        /// </summary>
        public JObject Header { get; set; }

        /// <summary>
        /// The "event" value of the body: the logs themselves.
        /// </summary>
        public JToken Events { get; set; }
    }
}
