using System.Collections.Generic;

namespace CloudStub
{
    /// <summary>
    /// One problem feedback as the server received it.
    /// </summary>
    public class ReceivedFeedback
    {
        public string ProblemId { get; set; }

        public string Question { get; set; }

        public string Contact { get; set; }

        public string ModelCode { get; set; }

        public string CountryCode { get; set; }

        public List<string> AttachIds { get; set; } = new List<string>();

        public string LogPath { get; set; }

        /// <summary>
        /// The upload addresses of the log zips the feedback refers to.
        /// </summary>
        public List<string> LogUrls { get; set; } = new List<string>();
    }
}
