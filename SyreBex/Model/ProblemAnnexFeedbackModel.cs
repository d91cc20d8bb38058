/*
 * Shapes for feedback attachments: a file name and path pair, and the upload response whose data
 * carries an attachId.
 */
namespace SyreBex.Model
{
    public class FileSimpleInfo
    {
        public string fileName { get; set; }
        public string filePath { get; set; }
    }

    public class ProblemAnnexFeedbackModel
    {
        public AttachId responseData { get; set; }
        public string responseDesc { get; set; }
        public string responseCode { get; set; }
    }

    public class AttachId
    {
        public string attachId { get; set; }
    }
}
