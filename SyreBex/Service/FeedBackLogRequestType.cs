/*
 * Lists the three feedback-log calls. Each is tagged with the ProblemFeedbackCommit log type and a
 * relative path, which PCHttpRequest.GetUrl appends to the base address when no query is given.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 问题反馈日志上传请求类别：基地址先为 InterfaceDescription.FeedBackLogUrl，之后为它返回的上传域名
    /// </summary>
    public class FeedBackLogRequestType
    {
        public enum FeedBackLogRequestEnum
        {
            /// <summary>
            /// getServerDomain is pinned to 0, so getUploadInfo and uploadSuccess take 1 and 2.
            /// </summary>
            [BaseUplogType(UpLogType = UpLogType.ProblemFeedbackCommit)]
            [InterfaceDescriptionType(InterfaceAddress = "/v2/getServerDomain")]
            getServerDomain = 0,

            [BaseUplogType(UpLogType = UpLogType.ProblemFeedbackCommit)]
            [InterfaceDescriptionType(InterfaceAddress = "/v2/getUploadInfo")]
            getUploadInfo,

            [BaseUplogType(UpLogType = UpLogType.ProblemFeedbackCommit)]
            [InterfaceDescriptionType(InterfaceAddress = "/v2/notifyUploadSucc")]
            uploadSuccess
        }
    }
}
