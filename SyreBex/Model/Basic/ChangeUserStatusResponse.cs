
namespace SyreBex.Model.Basic
{
    /// <summary>
    /// The old and new statuses are strings here, while the request sends the operation type as an
    /// int.
    /// </summary>
    public class ChangeUserStatusResponse : BaseResponse
    {
        /// <summary>
        /// 切换前状态
        /// </summary>
        public string OldUserStatus { get; set; }

        /// <summary>
        /// 切换后状态
        /// </summary>
        public string NewUserStatus { get; set; }

        /// <summary>
        /// 用户状态有效至时间
        /// </summary>
        public long ValidToTime { get; set; }
    }
}
