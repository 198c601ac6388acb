namespace ComponentInterface
{
	/// <summary>
	/// 播放类型,类似IE插件(内置)、弹出窗口(弹出)、Chm格式(嵌入)
	/// </summary>
	public enum ViewPlayType
	{
		/// <summary>
		/// Pop is zero, so an unset field means a pop-up view.
		/// </summary>
		Pop = 0,		/*弹出窗口形式*/
		Inside = 1,		/*内置型*/
		Card = 2/*内嵌型*/
	}
}
