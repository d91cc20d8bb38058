namespace SyreBex.Model.OM
{
    /// <summary>
    /// One notice policy: the scenario it applies to and what it shows (top banner, notice popup,
    /// detail window). The policy chosen for the current user is held in ShareData.NoticeConfig.
    /// </summary>
    public class Policies
    {
        /// <summary>
        /// 适用场景
        /// </summary>
        public Scenario scenario { get; set; }

        /// <summary>
        /// 顶部横幅
        /// </summary>
        public Ontop ontop { get; set; }

        /// <summary>
        /// 通知弹框
        /// </summary>
        public Notice notice { get; set; }

        /// <summary>
        /// 通知详情
        /// </summary>
        public Detail detail { get; set; }
    }
}
