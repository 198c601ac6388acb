/*
 * Child element kinds, with Unknown at zero and the rest counting up from Lable at one.
 */
namespace ComponentInterface
{
	public enum BasicUIType
	{
		Unknown = 0,
		Lable	= 1,
		File,
		Img,
		Flash,
		FadeCurtain,
		GeoPad,
		Audio,
		Video,
		Textbox,
		Checkbox,
		Button,
		Radio,
		Note
	}
}
