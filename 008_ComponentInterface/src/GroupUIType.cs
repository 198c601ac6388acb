/*
 * Kinds of group control, each returned by a control info's GetUIType. Values run from 50 to 68
 * and Unknown is 65, not zero, so a zero default matches no member.
 */
namespace ComponentInterface
{
    public enum GroupUIType
    {
        ImageCtrl = 50,
        TextCtrl = 51,
        Gallery = 52,
        Flash = 53,
		FadeCurtain =54,
        GeoPad =55,
        Video = 56,
        Audio = 57,
        Exercise =58,
        Evaluate =59,
        MediaPort = 60,
        Proc3rd=61,	//第三方功能组件
		VirLab= 62,//虚拟试验组件
        Matts = 63, //说课组件
		Note = 64, //记事本组件
        Unknown = 65,
        Css = 66,
        StandardCard = 67,
        ModelPicture = 68
    }
}
