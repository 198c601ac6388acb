using System;

namespace WhiteboardModel
{
    /// <summary>
    /// 页面显示模式
    /// </summary>
    public enum PageViewMode
    {
        /// <summary>
        /// Members take implicit values 0, 1 and 2 in order, so Single is what an unset field
        /// holds.
        /// </summary>
        Single,
        Double,
        Multi
    }

    /// <summary>
    /// 调整工具条
    /// </summary>
    public enum ToolbarToggleMode
    {
        Width,
        Height
    }

    /// <summary>
    /// 内存使用优选方式
    /// </summary>
    public enum PreferredMemoryType
    {
        GradePreferred,
        SubjectPreferred
    }

    /// <summary>
    /// 画笔组类型
    /// </summary>
    public enum PenGroupType
    {
        /// <summary>
        /// 没有设置
        /// </summary>
        Undefined,

        /// <summary>
        /// 通用画笔
        /// </summary>
        NormalPen ,

        /// <summary>
        /// 其它画笔组
        /// </summary>
        OtherPen 
    }

    /// <summary>
    /// 画笔类型
    /// </summary>
    public enum WhiteboardPenType
    {
        /// <summary>
        /// Normal is pinned to 0 and is the default, and the rest count up from 1 to 5, so
        /// inserting a member renumbers every later one.
        /// </summary>
        Normal = 0, //普通钢笔
        HighLightPen, //荧光笔
        WritingBrushPen, //毛笔
        BrushPen, //刷子
        LaserPen, //激光笔
        HardPen //硬笔
    }

    /// <summary>
    /// 板书擦除模式(取画板名称)
    /// </summary>
	public enum WhiteboardEraseMode
    {
        /// <summary>
        /// Unkown is 0, so an unset erase mode reads as Unkown rather than as a real mode.
        /// </summary>
        Unkown,
        EraseStroke,   // 擦除笔画
        SmallPoint,    // 小点擦除
        BigPoint,      // 大点擦除
        MidPoint,      // 中点擦除
        EraseAll,      // 一次擦除全部
        EraseArea      // 区域擦除
    }

    public enum SidebarType
    {
        /// <summary>
        /// Undefined is 0, the value a sidebar field holds before it is assigned.
        /// </summary>
        Undefined,
        BoardFullScreenSideBar,
        BasicElementSideBar,
        ImageSideBar,
        VideoSideBar,
        ImageCropSideBar
    }

    public enum SizeState
    {
        /// <summary>
        /// Normal is pinned to 0, making it the default size state.
        /// </summary>
        Normal = 0,
        Maximize,
        Minimize,
        FullScreen
    }

    public enum SubjectName
    {/// <summary>
     /// 图形化_
     /// </summary>
        Graph,
        /// <summary>
        /// 化学类
        /// </summary>
        Chemistry,
        /// <summary>
        /// 物理类
        /// </summary>
        Physics,
        /// <summary>
        /// 数学类
        /// </summary>
        Math,
        /// <summary>
        /// 语文类
        /// </summary>
        Chinease,
        /// <summary>
        /// 英文类
        /// </summary>
        English,
        /// <summary>
        /// 历史类
        /// </summary>
        History,
        /// <summary>
        /// 政治类
        /// </summary>
        Political,
        /// <summary>
        /// 品德与生活/社会科学
        /// </summary>
        ThoughtAndQualities,
        /// <summary>
        /// 法律法规
        /// </summary>
        Law,
        /// <summary>
        /// 其它
        /// </summary>
        Rests
    }

    /// <summary>
    /// 学科类型
    /// </summary>
    public enum SubjectType
    {
        /// <summary>
        /// 矢量类
        /// </summary>
        Vectogram,
        /// <summary>
        /// 文字类
        /// </summary>
        Text,
        /// <summary>
        /// 声音类
        /// </summary>
        Audio,
        /// <summary>
        /// 视频类
        /// </summary>
        Video,
        /// <summary>
        /// 可执行程序类
        /// </summary>
        ExecutableProgram,
        /// <summary>
        /// 动画-swf格式
        /// </summary>
        Flash,
        /// <summary>
        /// 其它
        /// </summary>
        Rests
    }

    /// <summary>
    /// None is 0 and stands for no notification, and later keys count up from 1 in declaration
    /// order.
    /// </summary>
    public enum ToolBarNotifyKey
    {
        /// <summary>
        /// 空的
        /// </summary>
        None,
        PageLayoutChanged,
        SetPageCanvasState,
        OpenIME,//通知打开输入法
        closeIME,//关闭输入法
        DropResourceAutoOpen,
        ShowTipWindow,
        SetGroupName,//设置组名
        HandwritingHappen,
        HideResourceLibrary,
        OpenDocInPageGroup,//文档的多页打开
        ObjFullScreen,    //物件全屏引起的资料库隐藏
        QuitObjFullScreen,//物件退出全屏
        SetSidebar,
        ExitElementMax, //退出基础物件最大化
        OpenFiles,      //供白板打开
        SetWaitingUI,   //白板显示“等待同步” 状态
        OpenCropImage,  //截图查看器
        RefreshBackgroundCtrl,  //刷新背景控件
        SendWinMsgToResApp,      //向资源浏览器发送windows消息
        CloseResExplorer, //关闭资源网页浏览器进程
    }

    /// <summary>
    /// Undefined is 0, the value of a tag that was never assigned.
    /// </summary>
    public enum TagInfo
    {
        /// <summary>
        /// 全局索引未定义的tag
        /// </summary>
        Undefined,
        /// <summary>
        /// Matts的tag
        /// </summary>
        Matts,
        /// <summary>
        /// 实验室的tag
        /// </summary>
        VirLab
    }
}
