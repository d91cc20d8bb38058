namespace SyreBex.Common.Enum
{
	/// <summary>
	/// Values are implicit and match the numbers in the member comments: web 0, application 1,
	/// detail 2. The meaning of caption and content depends on the member.
	/// </summary>
	public enum GotoType
	{
		/// <summary>
		///  0 网页       caption 为标题 content 为url
		/// </summary>
		web,

		/// <summary>
		///  1 应用       caption 为标题 content 为对应应用名
		/// </summary>
		application,

		/// <summary>
		///  2 详情        caption 为标题 content 为详情
		/// </summary>
		detail,
	}
}
