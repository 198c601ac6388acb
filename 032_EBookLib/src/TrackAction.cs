/*
 * Holds a fixed set of Chinese label strings as public static fields, one per user action. They
 * cover e-book start and exit, book switching, writing-board and tool use counts, clipping,
 * cameras, templates, import and export, and bookshelf, book store and whiteboard actions such as
 * downloading, installing and deleting books. The fields are neither readonly nor const, so any
 * code can reassign a label at runtime and every later reader sees the new text. Values are plain
 * strings with no grouping beyond field order, so each label is read by name.
 */
namespace EBookLib
{
    public static class TrackAction
    {
        public static string AppEBookStart = "电子书启动";

        public static string AppEBookExit = "退出电子书";

        public static string SwitchBook = "电子书切换";

        public static string BottomMiniBoardUseCount = "上侧随写板使用次数";

        public static string RightMiniBoardUseCount = "右侧随写板使用次数";

        public static string LeftMiniBoardUseCount = "左侧随写板使用次数";

        public static string ClipImageCount = "聚焦截图次数";

        public static string ReadCardCount = "截取聚焦点读卡片次数";

        public static string SurfaceControlUseCount = "聚焦使用次数";

        public static string ClickReadCount = "课本点读次数";

        public static string UseMouse = "使用鼠标";

        public static string UsePaintBrush = "使用画笔";

        public static string UseEraser = "使用板擦";

        public static string UseSurfaceControl = "使用聚焦";

        public static string UseMiniBoard = "使用随写板";

        public static string UseFullScreen = "使用全屏";

        public static string UseResizePages = "使用缩放";

        public static string SwitchSingleAndDouble = "单双页切换";

        public static string UseClipImage = "使用截图";

        public static string UseReadCard = "使用截卡片";

        public static string UseLocalSource = "使用本地资源";

        public static string UseCamera = "使用拍照";

        public static string UseModel = "使用模板";

        public static string UseInput = "使用导入";

        public static string UseOutput = "使用导出";

        //添加前端--书架录入操作记录
        public static string AppBookshelfStart = "启动书架";

        public static string SelectedBook = "打开电子课本";

        public static string DownEBook = "在线下载安装电子课本";

        public static string DownEBookRes = "在线下载安装授课资源";

        public static string InstallEbook = "安装包安装电子课本";

        public static string DeleteEBook = "删除课本";

        public static string AppBookshelfExit = "退出书架";

        public static string AppBookStoreStart = "进入书库";

        public static string AppBookStoreExit = "退出书库";

        public static string AppWhiteBoardStart = "进入白板";
    }
}
