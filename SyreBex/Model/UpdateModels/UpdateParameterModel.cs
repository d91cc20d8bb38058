namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// 客户端升级检查的结果，交给提醒窗口和下载窗口
    /// </summary>
    public class UpdateParameterModel
    {
        /// <summary>
        /// 升级状态
        /// </summary>
        public UpdateStateTypes UpdateStateType { get; set; }

        /// <summary>
        /// 是否强制升级
        /// </summary>
        public bool ForceUpgrade { get; set; }

        /// <summary>
        /// 检查的时机
        /// </summary>
        public CheckUpdaeStatuTimeTypes CheckTimeType { get; set; }

        /// <summary>
        /// 新版本号（有新版本时）
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 新版本说明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 新版本安装包的下载地址
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
