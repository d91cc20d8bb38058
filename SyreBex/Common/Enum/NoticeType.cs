namespace SyreBex.Common.Enum
{
	/// <summary>
	/// 界面通知类型
	/// </summary>
	public enum NoticeType
	{
		/// <summary>
		/// 活动弹窗
		/// </summary>
		notice,

		/// <summary>
		/// 权益提示-顶部文案提示
		/// </summary>
		ontop
	}
}
