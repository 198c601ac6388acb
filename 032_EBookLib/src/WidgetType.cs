using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using ResourceIO;
using ComponentInterface;

namespace EBookLib
{
    public enum WidgetType
    {
        // 基本图标
        Rectangle = 0,
        Ellipse,
        Polygon,
        /// <summary>
        /// Numbering jumps to 50 here and later members count up from it, so TextCtrl is 51 and
        /// Note is 68. Inserting a member shifts every later value.
        /// </summary>
        ImageCtrl = 50,
        TextCtrl,
        Gallery,        //组图
        Flash,
        FadeCurtain,	//拉帏
        GeoPad,
        Video,			//视频
        Audio,			//音频
        Exercise,
        Evaluate,		//成绩
        Poem,
        MediaPort,		//多媒体库接入			
        Proc3rd,		//第三方过程调用
        ClassTest,		//教学测试
        UnknownCard,	//未知卡片
        StandardCard,	//标准卡片
        VirLabResource, //虚拟实验的资源
        Matts,//媒体列表
        Note//笔记
    }

}
