/*
 * Response shape for creating a feedback problem; the code and the id are strings, so compare them
 * as text.
 */
namespace SyreBex.Model
{
    public class ProblemNewFeedbackModel
    {
        //{"responseDesc":"success","responseCode":"200","responseData":{"problemId":"11312"}}
        public ProblemId responseData { get; set; }
        public string responseDesc { get; set; }
        public string responseCode { get; set; }
    }

    public class ProblemId
    {
        public string problemId { get; set; }
    }
}
