namespace SyreBex.Common.Enum
{
	/// <summary>
	/// 通知触发类型
	/// </summary>
	public enum NoticeTriggerType
	{
		/// <summary>
		/// 按用户状态触发
		/// </summary>
		ByUserStatus,

		/// <summary>
		/// 按错误码触发
		/// </summary>
		ByErrorCode,

		/// <summary>
		/// 按操作（接口失败）触发
		/// </summary>
		Operation
	}
}
