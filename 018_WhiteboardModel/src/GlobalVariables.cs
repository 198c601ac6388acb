/*
 * Holds process-wide settings and shared state for the whiteboard. Because the constructor is
 * private, all of it is reached through the lazily created Instance. On first access the
 * constructor pulls most values from appSettings through ReadConfig, each with a fallback, and
 * later reads return those stored values. Other members read live state on each access: the
 * primary screen size, the current user and dongle state from ShellClient.Current, and the subject
 * tool list from a local database. EngineSrvInitial must run before EngineSrvMgr is used, and
 * MainFormHandle must be set before the volume methods send messages to that window; Dispose then
 * releases the engine manager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Model;
using System.Windows.Forms;
using System.IO;
using UserCenterService.Model;
using Utils;
using ShellService;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Interface;
using Logger;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using MelroFen.Localization;

namespace WhiteboardModel
{
    /// <summary>
    /// 全局变量
    /// </summary>
    public class GlobalVariables : IDisposable
    {
        /// <summary>
        /// Signature used by the ObjFullScreen and ObjFromFullScreenToMini fields. Because those
        /// are public delegate fields rather than events, outside code can invoke them or overwrite
        /// them as well as add handlers.
        /// </summary>
        public delegate void ObjFullScreenHandler(object sender, EventArgs e);

        #region 字段
        /// <summary>
        /// Static caches for the user data folders. Empty means not resolved yet. Each matching
        /// getter fills its field and creates the folder on first read, and every later read in the
        /// process reuses the stored path.
        /// </summary>
        private static string _whiteBoardUserDataPath = string.Empty;
        private static string _handWritingUserDataPath = string.Empty;
        private static string _wordSearchUserDataPath = string.Empty;
        private static string _pageViewUserDataPath = string.Empty;
        /// <summary>
        /// Service addresses filled by the constructor from appSettings. Each stays empty when its
        /// key is absent. The three public ones are also writable from outside, while the getters
        /// below only read.
        /// </summary>
        private static string _ihouServerUrl = string.Empty;
        private static string _ihouServerUrl800600 = string.Empty;
        public static string _CentralLibraryResourceServerUrl = string.Empty;
        public static string _moreResourcesServerUrl = string.Empty;
        public static string _readTrackServerUrl = string.Empty;
        /// <summary>
        /// Feature switches parsed with bool.Parse from "true" or "false" (case-insensitive). They
        /// stay false when the key is missing or when the constructor stops before reaching them.
        /// </summary>
        private static bool _readTrackEnabled = false;
        private static string _kuDouServerUrl = string.Empty;
        private static bool _kuDouEnabled = false;
        private static string _mediaRetrievalServerUrl = string.Empty;
        private static bool _mediaRetrievalEnabled = false;
        /// <summary>
        /// Copied or cut page data. CopyParas hands out this same list, so callers add and clear
        /// entries in place rather than replacing it.
        /// </summary>
        private List<CopyPara> copyParas = new List<CopyPara>();
        /// <summary>
        /// Initial values that the constructor replaces from the PenWaitTime and PenSpacingDistance
        /// settings. The settings default to these same numbers when the keys are absent.
        /// </summary>
        private int _penWaitTime = 3000;
        private int _penSpacingDistance = 300;
        /// <summary>
        /// All zeros until a caller assigns PageVesselRect.
        /// </summary>
        private Rect pageVesselRect = new Rect(0, 0, 0, 0);
        /// <summary>
        /// 1048576 * 2 = 2,097,152 bytes, i.e. 2 MiB, which MaxBgImageSizeSupported returns
        /// unchanged.
        /// </summary>
        private int _maxBgImageSizeSupported = 1048576 * 2;
        /// <summary>
        /// 4:3 stored as a double. PageWidthTOHeight returns this field and PAGE_WIDTH_TO_HEIGHT
        /// returns the constant below; both hold the same value.
        /// </summary>
        private double _pageWidthToHeight = 1.3333333333333333;

        /// <summary>
        /// 4:3
        /// </summary>
        private const double pageWidthToHeight = 1.3333333333333333;

        /// <summary>
        /// Overwritten from the InkRecongnizeXOffset and InkRecongnizeYOffset settings. With no Y
        /// setting the constructor stores 100, so the 400 here remains only if reading stops
        /// earlier.
        /// </summary>
        private int _InkRecongnizeXOffset = 400;
        private int _InkRecongnizeYOffset = 400;

        private int _inkReserveSpace = 10;
        /// <summary>
        /// No setting or setter touches this, so ScrollBarWidth always returns 17.
        /// </summary>
        private int _scrollBarWidth = 17;
        /// <summary>
        /// Win32 WM_APPCOMMAND and its volume command codes. The volume methods shift a code into
        /// the high word of lParam, e.g. mute 0x8 &lt;&lt; 16 = 0x80000.
        /// </summary>
        private const int WM_APPCOMMAND = 0x319;
        private const int APPCOMMAND_VOLUME_UP = 0xA;
        private const int APPCOMMAND_VOLUME_DOWN = 0x9;
        private const int APPCOMMAND_VOLUME_MUTE = 0x8;

        /// <summary>
        /// Static, so every PageZoomPercentage read and write shares one process-wide value,
        /// starting at 1.
        /// </summary>
        private static double _pageZoomPercentage = 1;//150608修改，增加屏幕放大比例

        /// <summary>
        /// Public, static and writable. It starts as PageFileExplorer until some caller assigns
        /// another owner.
        /// </summary>
        public static EnumApplicationId _resExlporerOwner = EnumApplicationId.PageFileExplorer;

        /// <summary>
        /// Backing map for the static MathTool. It starts empty, and assigning MathTool replaces
        /// the whole dictionary for every reader at once.
        /// </summary>
        private static Dictionary<int, string> _mathTool = new Dictionary<int, string>();
        #endregion

        #region 字段和属性

        private PageViewMode _PageViewMode;
        private string _appName = string.Empty;
        private bool _isFullScreenColorMatch = false;
        /// <summary>
        /// Starts at -1, below any valid list index, until a page index is assigned.
        /// </summary>
        private int _currentBookPageIndex = -1;
        private Model.Book _CurrentBook = null;
        /// <summary>
        /// Starts as an empty Unit rather than null, so CurrentUnit is non-null until a caller
        /// assigns null.
        /// </summary>
        private Model.Unit _currentUnit = new Unit();
        private string _simulationExperimentPath = string.Empty;
        /// <summary>
        /// Singleton slot, filled on the first read of Instance.
        /// </summary>
        private static GlobalVariables _globalVar = null;
        /// <summary>
        /// Kept lowercase by the ThemeStyle setter. The constructor overwrites it from the
        /// ThemeStyle setting.
        /// </summary>
        private string _themeStyle = "default";
        private bool _autoCreateOnCardImport = true;
        private bool _cardIsSupportTurnPage = true;
        private MainFormToolBarStyle _mainFormToolBarStyle;
        /// <summary>
        /// Default distance returned by BottomMargin until a caller changes it.
        /// </summary>
        private double bottomMargin = 73;
        private bool _IsMixCNIMEHandWritingSymbols;
        private bool _IsMixCNIMEHandWritingNumerals;
        private bool _IsMixENIMEHandWritingSymbols;
        public ObjFullScreenHandler ObjFullScreen;
        public ObjFullScreenHandler ObjFromFullScreenToMini;
        private double _SmartMenuPopDistanceOfAdornerLayerMove;
        private double _FullScreenSideBlankDistance;
        private bool _IsUseNewResourceLibrary;
        private string _userAccount;
        /// <summary>
        /// 缩小比例
        /// </summary>
        private int _zoomOutScale;
        private string _PoemResourceFile = string.Empty;
        /// <summary>
        /// Rebuilt from the database on every SubjectTools read.
        /// </summary>
        private List<SubjectTool> _subjectTools;
        private bool _HandwritingOutputEnable;
        /// <summary>
        /// Starts at Medium, which SpeedRatio maps to 1.
        /// </summary>
        private WordSpeed _ttsSpeed = WordSpeed.Medium;

        /// <summary>
        /// 引擎服务管理器初始化。
        /// </summary>
        [Import]
        public IEngineServiceManager EngineSrvMgr { get; set; }

        /// <summary>
        /// 绑定目录类目
        /// </summary>
        public CompositionContainer container;

        #endregion

        #region 构造函数

        /// <summary>
        /// Runs once, through Instance. Every read sits in one try block, so the first failing key
        /// ends all reading. For example, an appSettings value "yes" for CanGotoEbook makes
        /// bool.Parse throw. Every setting after it then keeps its field default, while the ones
        /// before it keep what was read. Integer defaults are passed as boxed ints and turned into
        /// strings by ToString before int.Parse.
        /// </summary>
        private GlobalVariables()
        {
            try
            {
                LorriRoVoiceImeName = ReadConfig("LorriRoVoiceImeName", "").ToString();
                LorriRoInkImeName = ReadConfig("LorriRoInkImeName", "").ToString();
                _penWaitTime = int.Parse(ReadConfig("PenWaitTime", 3000).ToString());
                _penSpacingDistance = int.Parse(ReadConfig("PenSpacingDistance", 300).ToString());
                _InkRecongnizeXOffset = int.Parse(ReadConfig("InkRecongnizeXOffset", 400).ToString());
                _InkRecongnizeYOffset = int.Parse(ReadConfig("InkRecongnizeYOffset", 100).ToString());
                _inkReserveSpace = int.Parse(ReadConfig("InkReserveSpace", 10).ToString());
                _simulationExperimentPath = ReadConfig("SimulationExperiment", @"C:\VCM仿真实验初中版\VCM.exe").ToString();
                _ihouServerUrl = ReadConfig("ClientSettingsProvider.IhouUri", string.Empty).ToString();
                _ihouServerUrl800600 = ReadConfig("ClientSettingsProvider.IhouUri2", string.Empty).ToString();
                _CentralLibraryResourceServerUrl = ReadConfig("CentralLibraryResourceServerUrl", string.Empty).ToString();
                _moreResourcesServerUrl = ReadConfig("MoreResourcesServerUrl", string.Empty).ToString();
                _readTrackServerUrl = ReadConfig("ReadTrackUrl", string.Empty).ToString();
                _kuDouServerUrl = ReadConfig("KuDouUrl", string.Empty).ToString();
                _mediaRetrievalServerUrl = ReadConfig("MediaRetrievalUrl", string.Empty).ToString();
                string toolBarStyle = ReadConfig("MainFormToolBarStyle", "Standard").ToString();
                // The parse is case-insensitive, so "standard" matches the same member as
                // "Standard". An unknown name throws and ends the remaining reads.
                MainFormToolBarStyle = (Model.MainFormToolBarStyle)Enum.Parse(typeof(Model.MainFormToolBarStyle), toolBarStyle, true);
                // The setter lowercases the value. ReadConfig never returns null here because a
                // non-null default is supplied.
                ThemeStyle = ReadConfig("ThemeStyle", "default").ToString();
                AutoCreateOnCardImport = bool.Parse(ReadConfig("AutoCreateOnCardImport", "true").ToString());
                CanGotoEBook = bool.Parse(ReadConfig("CanGotoEbook", "false").ToString());
                HandwritingRidNoise = bool.Parse(ReadConfig("HandwritingRidNoise", "true").ToString());
                DisplayScore_ChineseEvalute = bool.Parse(ReadConfig("DisplayScore_ChineseEvalute", "true").ToString());
                DisplayScore_EnglistWordEvalute = bool.Parse(ReadConfig("DisplayScore_EnglistWordEvalute", "true").ToString());
                DisplayScore_ImitateRead = bool.Parse(ReadConfig("DisplayScore_ImitateRead", "true").ToString());
                DisplayScore_SituationalDialogues = bool.Parse(ReadConfig("DisplayScore_SituationalDialogues", "true").ToString());
                IsFooterBeginAnimation = bool.Parse(ReadConfig("IsFooterBeginAnimation", "true").ToString());
                _IsMixCNIMEHandWritingSymbols = bool.Parse(ReadConfig("CNIMEHandWritingSymbols", "false").ToString());
                _IsMixCNIMEHandWritingNumerals = bool.Parse(ReadConfig("CNIMEHandWritingNumerals", "false").ToString());
                _IsMixENIMEHandWritingSymbols = bool.Parse(ReadConfig("ENIMEHandWritingSymbols", "false").ToString());
                // double.Parse uses the current culture, so the decimal separator in these
                // settings must match it.
                _SmartMenuPopDistanceOfAdornerLayerMove = double.Parse(ReadConfig("SmartMenuPopDistance_AdornerLayerMove", "0").ToString());
                _FullScreenSideBlankDistance = double.Parse(ReadConfig("FullScreenSideBlankDistance", "0").ToString());
                _IsUseNewResourceLibrary = bool.Parse(ReadConfig("IsUseNewResourceLibrary", "false").ToString());
                IsUseNewWordSearchPanel = bool.Parse(ReadConfig("IsUseNewWordSearchPanel", "false").ToString());
                _HandwritingOutputEnable = bool.Parse(ReadConfig("HandwritingOutputEnable", "false").ToString());
                _userAccount = ReadConfig("UserAccount", "").ToString();
                // Falls back to 3 when ZoomOutScale is not configured.
                _zoomOutScale = int.Parse(ReadConfig("ZoomOutScale", 3).ToString());
                _readTrackEnabled = bool.Parse(ReadConfig("ReadTrackEnabled", "false").ToString());
                _kuDouEnabled = bool.Parse(ReadConfig("KuDouEnabled", "false").ToString());
                _mediaRetrievalEnabled = bool.Parse(ReadConfig("MediaRetrievalEnabled", "false").ToString());
            }
            catch (Exception ex)
            {
                // Only the message is logged. The instance is still created with whatever was read
                // before the failure.
                Log.Error("GlobalVariables ReadConfig Error[{0}]", ex.Message);
            }
        }

        #endregion

        #region 属性
        /// <summary>
        /// 数学插件
        /// </summary>
        public static Dictionary<int, string> MathTool
        {
            get { return _mathTool; }
            set { _mathTool = value; }
        }

        /// <summary>
        /// WhiteboardModel全局变量
        /// </summary>
        public static GlobalVariables Instance
        {
            get
            {
                // Lazy creation: the first read constructs and stores the instance, and later
                // reads return that same object.
                if (_globalVar == null)
                {
                    _globalVar = new GlobalVariables();
                }
                return GlobalVariables._globalVar;
            }
        }

        public double SmartMenuPopDistanceOfAdornerLayerMove
        {
            get { return _SmartMenuPopDistanceOfAdornerLayerMove; }
        }

        public double FullScreenSideBlankDistance
        {
            get { return _FullScreenSideBlankDistance; }
        }

        public bool IsUseNewResourceLibrary
        {
            get { return _IsUseNewResourceLibrary; }
        }

        public bool Is800600Resolution
        {
            get
            {
                // True only for exactly 800 x 600 on the primary screen. It is evaluated on each
                // read, so it follows resolution changes.
                return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width == 800 && System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height == 600;
            }
        }

        /// <summary>
        /// 页面复制或剪切的数据
        /// </summary>
        public List<CopyPara> CopyParas
        {
            // There is no setter; callers work on the returned list itself.
            get { return copyParas; }
        }

        /// <summary>
        /// 服务的URL
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// 云盘服务Url
        /// </summary>
        public string IhouServerUrl
        {
            get { return _ihouServerUrl; }
        }

        /// <summary>
        /// 云盘服务Url（800*600分辨率时）
        /// </summary>
        public string IhouServerUrl800600
        {
            get { return _ihouServerUrl800600; }
        }

        /// <summary>
        /// 中央资源库服务Url
        /// </summary>
        public string CentralLibraryResourceServerUrl
        {
            get { return _CentralLibraryResourceServerUrl; }
        }

        /// <summary>
        /// 更多资源库服务Url
        /// </summary>
        public string MoreResourcesServerUrl
        {
            get { return _moreResourcesServerUrl; }
        }

        /// <summary>
        /// 读后感服务Url
        /// </summary>
        public string ReadTrackServerUrl
        {
            get { return _readTrackServerUrl; }
        }

        /// <summary>
        /// 酷豆服务Url
        /// </summary>
        public string KuDouServerUrl
        {
            get { return _kuDouServerUrl; }
        }

        /// <summary>
        /// 媒体检索服务Url
        /// </summary>
        public string MediaRetrievalUrl
        {
            get { return _mediaRetrievalServerUrl; }
        }


        public ShellClient ShellClientInstance { get; set; }

        public double PageZoomPercentage
        {
            get
            {
                // Reads the static field, so every instance and caller shares this value.
                return _pageZoomPercentage;
            }
            set
            {
                _pageZoomPercentage = value;
            }
        }

        // 手写停笔后，判断为输入结束的等待时间。
        public int PenWaitTime
        {
            // Comes from the PenWaitTime setting, or 3000 when that key is missing.
            get { return this._penWaitTime; }
        }
        /// <summary>
        /// 手写组间距离，即过了多少距离才能算作另一组笔迹
        /// </summary>
        public int PenSpacingDistance
        {
            get { return this._penSpacingDistance; }
        }

        public PageViewMode PageViewMode { get; set; }

        public Rect PageVesselRect
        {
            get { return pageVesselRect; }
            set { pageVesselRect = value; }
        }

        public double PAGE_WIDTH_TO_HEIGHT
        {
            // Returns the constant, not the field that PageWidthTOHeight reads.
            get { return pageWidthToHeight; }
        }

        // 设置的MAX背景图片大小（字节）
        public int MaxBgImageSizeSupported
        {
            get { return this._maxBgImageSizeSupported; }
        }

        public double PageWidthTOHeight
        {
            get { return this._pageWidthToHeight; }
        }

        // 在做页面识别的时候向 上下左右扩张的范围，保证英文后面的下划线能够被识别
        public int InkRecongnizeXOffset
        {
            get { return this._InkRecongnizeXOffset; }
        }

        public int InkRecongnizeYOffset
        {
            get { return this._InkRecongnizeYOffset; }
        }

        public int InkReserveSpace
        {
            get { return this._inkReserveSpace; }
        }
        public int ScrollBarWidth
        {
            get { return this._scrollBarWidth; }
        }

        public bool IsFullScreenColorMatch
        {
            get { return this._isFullScreenColorMatch; }
            set { this._isFullScreenColorMatch = value; }
        }
        /// <summary>
        /// 软件名称
        /// </summary>
        public string AppName
        {
            get
            {
                // Computed once as the lowercase executable path. After that the field is never
                // blank, so later reads skip this branch.
                if (string.IsNullOrWhiteSpace(_appName))
                {
                    _appName = System.Windows.Forms.Application.ExecutablePath.ToLower();
                }
                return _appName;
            }
        }

        /// <summary>
        /// 主窗口句柄
        /// </summary>
        public IntPtr MainFormHandle { get; set; }

        /// <summary>
        /// 当前课本
        /// </summary>
        public Book CurrentBook
        {
            get { return _CurrentBook; }
            set { _CurrentBook = value; }
        }

        /// <summary>
        /// 当前课本Code
        /// </summary>
        public string CurrentBookCode { get; set; }

        /// <summary>
        /// 当前课本页面的下标
        /// </summary>
        public int CurrentBookPageIndex
        {
            get { return _currentBookPageIndex; }
            set { _currentBookPageIndex = value; }
        }

        /// <summary>
        /// 当前单元陈列
        /// </summary>
        public Unit CurrentUnit
        {
            get { return _currentUnit; }
            set { _currentUnit = value; }
        }

        public string SimulationExperimentPath
        {
            get { return _simulationExperimentPath; }
        }

        /// <summary>
        /// 是否截图
        /// </summary>
        public bool IsCapturing { get; set; }
        public ToolBarNotifyKey CurrentPageState { get; set; }
        public bool IsShowFuscreenToolBar { get; set; }
        /// <summary>
        /// Raised only through SendToolBarMessage.
        /// </summary>
        public event MessageNotifyHandler OnToolBarMessage;

        public bool IsWindowsVistaOrNewer
        {
            get
            {
                // Windows NT family with major version 6 or higher; for example, 6.1 passes and
                // 5.1 does not.
                return (Environment.OSVersion.Platform == PlatformID.Win32NT) &&
                    (Environment.OSVersion.Version.Major >= 6);
            }
        }

        public MainFormToolBarStyle MainFormToolBarStyle
        {
            get { return _mainFormToolBarStyle; }
            set { _mainFormToolBarStyle = value; }
        }

        /// <summary>
        /// 当前课本的皮肤
        /// </summary>
        public string ThemeStyle
        {
            get { return _themeStyle; }
            // value.ToLower() throws on null, so null cannot be stored. A value like "Blue" is
            // stored as "blue".
            set { _themeStyle = value.ToLower(); }
        }

        public bool AutoCreateOnCardImport
        {
            get { return _autoCreateOnCardImport; }
            set
            {
                _autoCreateOnCardImport = value;
            }
        }

        public bool CardIsSupportTurnPage
        {
            get
            {
                return _cardIsSupportTurnPage;
            }
            set
            {
                _cardIsSupportTurnPage = value;
            }
        }

        public string ParamFile
        {
            get
            {
                // Built on each read from DirectoryStructure.BinPath plus BoardParam.ini. Nothing
                // here checks that the file exists.
                return Path.Combine(DirectoryStructure.BinPath, "BoardParam.ini");
            }
        }

        /// <summary>
        /// 允许进入电子书库
        /// </summary>
        public bool CanGotoEBook
        {
            set;
            get;
        }

        /// <summary>
        /// 底部功能栏动画
        /// </summary>
        public bool IsFooterBeginAnimation
        {
            set;
            get;
        }

        public bool HandwritingRidNoise
        {
            set;
            get;
        }

        /// <summary>
        /// 显示语文测评分数
        /// </summary>
        public bool DisplayScore_ChineseEvalute
        {
            set;
            get;
        }

        /// <summary>
        /// 显示英文朗读测评分数
        /// </summary>
        public bool DisplayScore_EnglistWordEvalute
        {
            set;
            get;
        }

        /// <summary>
        /// 仿说分数显示
        /// </summary>
        public bool DisplayScore_ImitateRead
        {
            set;
            get;
        }

        /// <summary>
        /// 情景对话分数显示
        /// </summary>
        public bool DisplayScore_SituationalDialogues
        {
            set;
            get;
        }

        /// <summary>
        /// 菜单栏距离底端距离.
        /// </summary>
        public double BottomMargin
        {
            get { return bottomMargin; }
            set { bottomMargin = value; }
        }

        public bool IsMixCNIMEHandWritingSymbols
        {
            get { return _IsMixCNIMEHandWritingSymbols; }
        }

        public bool IsMixCNIMEHandWritingNumerals
        {
            get { return _IsMixCNIMEHandWritingNumerals; }
        }

        public bool IsMixENIMEHandWritingSymbols
        {
            get { return _IsMixENIMEHandWritingSymbols; }
        }

        public double ScreenWidth
        {
            get
            {
                // Primary screen bounds in pixels, read live on each access, as is ScreenHeight.
                return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            }
        }

        public double ScreenHeight
        {
            get
            {
                return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            }
        }

        /// <summary>
        /// 加密狗是否插入
        /// </summary>
        public DongleState IsDongleExist
        {
            get
            {
                // Returns exactly what ShellClient.Current reports, null included; the branch does
                // not change the result.
                DongleState state = ShellClient.Current.GetDongleState();
                if (state != null)
                {
                    return state;
                }
                return null;
            }
        }

        /// <summary>
        /// 当前用户账号
        /// </summary>
        public string UserAccount
        {
            get
            {
                // Asks the shell on every read. When there is no user or the name is empty, this
                // returns an empty string, never null.
                Users currentUser = ShellClient.Current.GeteCurrentUser();
                if (currentUser != null && !string.IsNullOrEmpty(currentUser.UserName))
                {
                    return currentUser.UserName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 网络驱动器的地址类型
        /// </summary>
        public string NetDriveAddressType
        {
            get
            {
                // Returns the current user's Reserve2 when it is set, otherwise the literal
                // "MileFen".
                Users currentUser = ShellClient.Current.GeteCurrentUser();
                if (currentUser != null && !string.IsNullOrEmpty(currentUser.Reserve2))
                {
                    return currentUser.Reserve2;
                }
                return "MileFen";
            }
        }

        /// <summary>
        /// 缩小比例
        /// </summary>
        public int ZoomOutScale
        {
            get { return _zoomOutScale; }
        }

        public bool IsUseNewWordSearchPanel { get; private set; }

        public string LorriRoVoiceImeName { get; set; }

        public string LorriRoInkImeName { get; set; }

        /// <summary>
        /// 教学工具
        /// </summary>
        public List<SubjectTool> SubjectTools
        {
            get
            {
                try
                {
                    // A new list is created on every read, so the emptiness check below always
                    // passes. Each read therefore queries the database again and hands back a
                    // separate list.
                    _subjectTools = new List<SubjectTool>();
                    string dbFile = Path.Combine(DirectoryStructure.SubjectToolPath, "SubjectTool.dat");
                    // A new file gets the table of SubjectTool.sql, which ships inside this assembly.
                    var db = DBAccess.OpenOrCreate(dbFile, "", () => typeof(GlobalVariables).Assembly.GetManifestResourceStream("WhiteboardModel.SubjectTool.sql"));
                    if (_subjectTools == null || _subjectTools.Count == 0)
                    {
                        // Rows arrive ordered by Subject, then Name, and the list keeps that
                        // order.
                        var dr = db.QuerySql("select * from SubjectTool order by Subject,Name");
                        while (dr.Read())
                        {
                            var taggingModel = new SubjectTool();
                            taggingModel.ID = dr["id"].ToString();
                            taggingModel.Name = dr["Name"].ToString();
                            // Subject and SType text go through SubjectTool's own converters;
                            // every other column is copied as a string.
                            taggingModel.Subject = taggingModel.ConvertStringToSubjectName(dr["Subject"].ToString());
                            taggingModel.ResourcePath = dr["ResourcePath"].ToString();
                            taggingModel.Thumbnail = dr["Thumbnail"].ToString();
                            taggingModel.Classify = dr["Classify"].ToString();
                            taggingModel.Reserver1Word = dr["Reserve1"].ToString();
                            taggingModel.Title = dr["Title"].ToString();
                            taggingModel.SType = taggingModel.ConvertStringToSubjectType(dr["SType"].ToString());
                            taggingModel.KeyWords = dr["KeyWord"].ToString();
                            _subjectTools.Add(taggingModel);
                        }
                        dr.Dispose();
                        db.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("读取学科工具数据库出错，Error[{0}]", ex.Message);
                    // If opening the database or reading any row throws, the list is emptied, so
                    // callers get either all rows or none.
                    _subjectTools.Clear();
                }
                return _subjectTools;
            }
        }

        #region 扩展学科工具(现分为诗词工具)
        /// <summary>
        /// 诗词工具下的诗词乐园资源配置文件
        /// </summary>
        public string PoemResourceFile
        {
            get { return _PoemResourceFile; }
            set { _PoemResourceFile = value; }
        }
        #endregion

        /// <summary>
        /// 手写批注输出开关
        /// </summary>
        public bool HandwritingOutputEnable
        {
            get
            {
                return _HandwritingOutputEnable;
            }
            set
            {
                _HandwritingOutputEnable = value;
            }
        }

        /// <summary>
        /// 白板软件本地用户数据存储根目录
        /// </summary>
        public string WhiteBoardUserDataPath
        {
            get
            {
                // Resolved once per process. The folder is created if it is missing, so callers
                // can write into it straight away.
                if (string.IsNullOrWhiteSpace(_whiteBoardUserDataPath))
                {
                    // "%UserDataPath%\WhiteBoard"
                    _whiteBoardUserDataPath = Path.Combine(DirectoryStructure.UserDataPath, "WhiteBoard");
                    if (!Directory.Exists(_whiteBoardUserDataPath))
                    {
                        Directory.CreateDirectory(_whiteBoardUserDataPath);
                    }
                }
                return _whiteBoardUserDataPath;
            }
        }

        /// <summary>
        /// 手写输入本地用户数据存储根目录
        /// </summary>
        public string HandWritingUserDataPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_handWritingUserDataPath))
                {
                    // "%WhiteBoardUserDataPath%\HandWriting"
                    _handWritingUserDataPath = Path.Combine(WhiteBoardUserDataPath, "HandWriting");
                    if (!Directory.Exists(_handWritingUserDataPath))
                    {
                        Directory.CreateDirectory(_handWritingUserDataPath);
                    }
                }
                return _handWritingUserDataPath;
            }
        }

        /// <summary>
        /// 词语搜索本地用户数据存储根目录
        /// </summary>
        public string WordSearchUserDataPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_wordSearchUserDataPath))
                {
                    // "%WhiteBoardUserDataPath%\WordSearch"
                    _wordSearchUserDataPath = Path.Combine(WhiteBoardUserDataPath, "WordSearch");
                    if (!Directory.Exists(_wordSearchUserDataPath))
                    {
                        Directory.CreateDirectory(_wordSearchUserDataPath);
                    }
                }
                return _wordSearchUserDataPath;
            }
        }

        /// <summary>
        /// 通过页面浏览的查看历史记录本地用户数据存储根目录
        /// </summary>
        public string PageViewUserDataPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_pageViewUserDataPath))
                {
                    // "%WhiteBoardUserDataPath%\PageView"
                    _pageViewUserDataPath = Path.Combine(WhiteBoardUserDataPath, "PageView");
                    if (!Directory.Exists(_pageViewUserDataPath))
                    {
                        Directory.CreateDirectory(_pageViewUserDataPath);
                    }
                }
                return _pageViewUserDataPath;
            }
        }

        /// <summary>
        /// 是否启用读后感批改
        /// </summary>
        public static bool ReadTrackEnabled
        {
            // Static and read-only. Its value is fixed by the constructor's ReadTrackEnabled
            // setting, as are the KuDou and MediaRetrieval flags.
            get { return _readTrackEnabled; }
        }

        /// <summary>
        /// 是否启用酷豆
        /// </summary>
        public static bool KuDouEnabled
        {
            get { return _kuDouEnabled; }
        }

        /// <summary>
        /// 是否启用媒体检索
        /// </summary>
        public static bool MediaRetrievalEnabled
        {
            get { return _mediaRetrievalEnabled; }
        }

        #endregion

        #region 属性---语音播报设置

        public WordSpeed TTSSpeed
        {
            get
            {
                return _ttsSpeed;
            }

            set
            {
                _ttsSpeed = value;
            }
        }

        public double SpeedRatio
        {
            get
            {
                // For example, Fast gives 1.25, a quarter faster than Medium. Any value outside
                // the five named ones falls back to 1.
                switch (TTSSpeed)
                {
                    case WordSpeed.XSlow: return 0.5;
                    case WordSpeed.Slow: return 0.75;
                    case WordSpeed.Medium: return 1;
                    case WordSpeed.Fast: return 1.25;
                    case WordSpeed.XFast: return 1.5;
                    default: return 1;
                }
            }
        }

        private int TTSSpeedCount
        {
            get
            {
                // Number of WordSpeed steps. It bounds both TTSSpeedIn and TTSSpeedOut.
                return 5;
            }
        }

        public void TTSSpeedIn()
        {
            if (TTSSpeed > WordSpeed.XSlow)
            {
                // One step slower, stopping at XSlow. Since v ≥ 1 here, (v + 5 - 1) % 5 is just
                // v - 1 (e.g. 3 → 2), so the modulo never wraps.
                TTSSpeed = (WordSpeed)(((int)TTSSpeed + TTSSpeedCount - 1) % TTSSpeedCount);
            }
        }

        public void TTSSpeedOut()
        {
            // Steps up only while the int value is below 4. For example, 2 becomes 3, and the
            // modulo never wraps because the sum stays under 5.
            if ((int)TTSSpeed < TTSSpeedCount - 1)
            {
                TTSSpeed = (WordSpeed)(((int)TTSSpeed + 1) % TTSSpeedCount);
            }
        }

        #endregion

        #region VolumControl

        public void Mute()
        {
            // Sends synchronously to MainFormHandle with the command in lParam's high word, as
            // WM_APPCOMMAND expects. The handle must be set before calling.
            CommonFunction.SendMessage(MainFormHandle, WM_APPCOMMAND, 2100922, APPCOMMAND_VOLUME_MUTE << 16);
        }

        public void VolumIn()
        {
            // Same message as Mute, carrying the volume-down command.
            CommonFunction.SendMessage(MainFormHandle, WM_APPCOMMAND, 2100922, APPCOMMAND_VOLUME_DOWN << 16);
        }

        public void VolumOut()
        {
            // Same message as Mute, carrying the volume-up command.
            CommonFunction.SendMessage(MainFormHandle, WM_APPCOMMAND, 2100922, APPCOMMAND_VOLUME_UP << 16);
        }

        #endregion

        public static System.Windows.FlowDirection TextDirection 
        {
            get 
            { 
                // Read from the current theme on each access, so it follows theme switches.
                return ThemeManager.Instance.Theme.TextDirection; 
            } 
        }

        public static object GetResourceByConfig(string localizationNodeName, string key)
        {
            // Same as the three-argument overload, with an empty prop.
            return ResManager.Instance.GetResource(localizationNodeName, key, string.Empty);
        }
        public static object GetResourceByConfig(string localizationNodeName, string key, string prop)
        {
            return ResManager.Instance.GetResource(localizationNodeName, key, prop);
        }

        #region 方法

        /// <summary>
        /// 引擎服务初始化。
        /// </summary>
        public void EngineSrvInitial()
        {
            try
            {
                // Uses MEF: the catalog finds exports and ComposeParts fills the [Import]
                // EngineSrvMgr on this instance. If no export, or more than one, matches,
                // composition throws. EngineSrvMgr then stays null and the error is only logged.
                AggregateCatalog catalog = new AggregateCatalog();
                // Only MelroFen*.dll files directly in EngineBinPath are scanned.
                catalog.Catalogs.Add(new DirectoryCatalog(DirectoryStructure.EngineBinPath, "MelroFen*.dll"));

                container = new CompositionContainer(catalog);
                container.ComposeParts(this);

                // 绑定目录。
                this.EngineSrvMgr.EngineServiceBinPath = DirectoryStructure.EngineBinPath;
                // Runs only after composition succeeded. The bin path is assigned before
                // ConnectService is called.
                this.EngineSrvMgr.ConnectService(false);
            }
            catch (Exception ex)
            {
                Log.Error("EngineSrvInitial Error[{0}]", ex.Message);
            }
        }
        //发送消息
        public void SendToolBarMessage(object sender, string key, object value)
        {
            // Copying the delegate to a local first means a handler removed elsewhere between the
            // null check and the call cannot lead to invoking null.
            MessageNotifyHandler handler = OnToolBarMessage;
            if (handler != null)
            {
                handler(sender, key, value);
            }
        }

        /// <summary>
        /// 发送数据到外部窗口
        /// </summary>
        /// <param name="sourceHandle">源应用程序窗口句柄</param>
        /// <param name="targetHandle">目标应用程序窗口句柄</param>
        /// <param name="msgJson">Json格式消息</param>
        public void SendWindowMessage(IntPtr sourceHandle, IntPtr targetHandle, string msgJson)
        {
            // 此处调用的是Utils.NativeMethods
            NativeMethods.SendCopyDataMessage(targetHandle, msgJson);
        }

        public object ReadConfig(string key, object defaultValue)
        {
            // Returns the raw appSettings string, or defaultValue when the key is missing or the
            // lookup throws. A key that is present is returned as its string even if blank, so a
            // blank number setting makes the caller's parse throw.
            object re = null;
            try
            {
                re = System.Configuration.ConfigurationSettings.AppSettings[key];
            }
            catch (Exception ex)
            {
                Log.Error("ReadConfig Key[{0}] Error[{1}] Stack[{2}]", key, ex.Message, ex.StackTrace);
                return defaultValue;
            }
            return re ?? defaultValue;
        }

        private void ReadRegister()
        {
            try
            {
                string registryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\lorriRo Info TEK\bbt\2.0";
                object rlp = Register.GetRegValue(registryKey, "ResourcesPath");
                // Only a non-blank ResourcesPath overrides DirectoryStructure.ResourcesPath. A
                // missing value or a registry error leaves it unchanged.
                if (rlp != null)
                {
                    string resourcePath = rlp.ToString();
                    if (!string.IsNullOrWhiteSpace(resourcePath.Trim()))
                    {
                        DirectoryStructure.ResourcesPath = resourcePath;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ReadRegister Error[{0}]", ex.Message);
            }
        }

        #endregion

        #region 释放

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Null when EngineSrvInitial was never called or its composition failed.
                if (this.EngineSrvMgr != null)
                {
                    this.EngineSrvMgr.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.Error("GlobalVariables Dispose Error[{0}]", ex.Message);
            }
        }
        #endregion
    }
}
