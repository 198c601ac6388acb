/*
 * Ways a media window is shown; values start at 100 with Unknown.
 */
namespace ComponentInterface
{
	public enum MediaViewType
	{
		Unknown = 100,
		Curtain = 101,/*视频播放窗体为幕布类型*/
		Page,		/*视频播放窗体独占页面类型*/
		MultiChoice,	/*视频播放窗体以多选类型出现*/
		Polymer,		/*视频播放窗体以叠加类型出现*/
		Picture,
		FlashMovie
	}
}
