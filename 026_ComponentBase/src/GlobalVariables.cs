/*
 * Holds process-wide settings for the component library. Static members keep shared UI values: a
 * property path to a panel's background colour, drop data, zoom, z-index levels, an animation
 * duration, the playback panel and width/height proportions. Each is a plain get/set with no
 * checks. The instance side is a lazily created singleton whose private constructor reads
 * application settings once through ReadConfig and parses them into a toolbar style and several
 * display flags. A static flag records dongle verification success, and this class never sets it
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Model;

namespace ComponentBase
{
    public class GlobalVariables
    {
        #region 颜色转换
        #region 私有成员

        /// <summary>
        /// Built from type and property names, this yields
        /// "(Panel.Background).(SolidColorBrush.Color)", a property path that reaches the Color of
        /// a panel's solid background brush.
        /// </summary>
        private static string _PanelBackColorPath = "(" + typeof(System.Windows.Controls.Panel).Name + "." + System.Windows.Controls.Panel.BackgroundProperty.Name + ")" + ".(" + typeof(System.Windows.Media.SolidColorBrush).Name + "." + System.Windows.Media.SolidColorBrush.ColorProperty.Name + ")";


        private static string _PageItemDropEventData = "";
        private static bool _IsDropAddCurtain = false;
        #endregion

        #region 公开成员

        /// <summary>
        /// 背景
        /// </summary>
        public static string PanelBackColorPath
        {
            get
            {
                return _PanelBackColorPath;
            }
        }

        public static string PageItemDropEventData
        {
            get { return _PageItemDropEventData; }
            set { _PageItemDropEventData = value; }
        }

        public static bool IsDropAddCurtain
        {
            get { return _IsDropAddCurtain; }
            set { _IsDropAddCurtain = value; }
        }

        #endregion

        #endregion
        /// <summary>
        /// This public field and the CurrentZoom property read and write the same value, so either
        /// can be changed directly; it starts at 1.0.
        /// </summary>
        public static double _CurrentZoom = 1.0;
        /// <summary>
        /// z-index
        /// </summary>
        public static int _ControlIndex = 998;

        /// <summary>
        /// Z-Index
        /// </summary>
        public static int _MaskZIndex = 1000;

        /// <summary>
        /// 动画时间
        /// </summary>
        private static double _AnimDurTime = 600;

        /// <summary>
        /// 动画时间
        /// </summary>
        public static double AnimDurTime
        {
            get
            {
                return _AnimDurTime;
            }
        }

        /// <summary>
        /// Shared slot for the panel passed to SetPanel; GetPanel returns null until SetPanel has
        /// been called, and a later SetPanel replaces the earlier panel.
        /// </summary>
        private static System.Windows.Controls.Panel sMaxPanel = null;

        #region 公共属性/字段

        /// <summary>
        /// 设置播放容器
        /// </summary>
        /// <param name="p"></param>
        public static void SetPanel(System.Windows.Controls.Panel p)
        {
            sMaxPanel = p;
        }

        /// <summary>
        /// 获取播放容器
        /// </summary>
        public static System.Windows.Controls.Panel GetPanel()
        {
            return sMaxPanel;
        }
        /// <summary>
        /// Both proportions start at 1.0 and are plain stored values; nothing here validates them,
        /// so zero or negative values are kept as given.
        /// </summary>
        private static double _WidthProportion = 1.0;
        private static double _HeightProportion = 1.0;

        /// <summary>
        /// 播放器中的播放区域宽度
        /// </summary>
        public static double WidthProportion
        {
            get { return _WidthProportion; }
            set { _WidthProportion = value; }
        }

        /// <summary>
        /// 播放器中的播放区域高度
        /// </summary>
        public static double HeightProportion
        {
            get { return _HeightProportion; }
            set { _HeightProportion = value; }
        }
        /// <summary>
        /// Although PageScale is an instance property, its backing field is static, so the value is
        /// shared by every instance; with the private constructor the singleton is the only
        /// instance created here. Default is 1.
        /// </summary>
        public double PageScale
        {
            get { return _pageScale; }
            set { _pageScale = value; }
        }
        private static double _pageScale = 1;

        /// <summary>
        /// One try block wraps all reads, so the first setting that fails to parse stops the rest.
        /// Earlier assignments stay, and later ones keep their initial values: MainFormToolBarStyle
        /// is Normal, the DisplayGameButton, HotspotUseDongle and DisplayScore_SituationalDialogues
        /// flags are true, and the two auto-property flags are false. Only an error log records the
        /// failure.
        /// </summary>
        private GlobalVariables()
        {
            try
            {


                //主程序窗口的ToolBar样式
                string mainFormToolBarStyle = ReadConfig("MainFormToolBarStyle", "Standard").ToString();
                // Enum.Parse is case-insensitive here, so "standard" and "Standard" both parse; a
                // name not in MainFormToolBarStyle throws and lands in the catch. When the key is
                // absent, the default "Standard" is parsed, not the field's Normal.
                this.MainFormToolBarStyle = (MainFormToolBarStyle)Enum.Parse(typeof(MainFormToolBarStyle), mainFormToolBarStyle, true);
                //是否显示玩游戏按钮
                this.DisplayGameButton = bool.Parse(ReadConfig("btnGame_IsVisible", "true").ToString());
                // bool.Parse accepts "true" or "false" in any letter case; a value such as "1" or
                // "yes" throws FormatException and skips every later setting.
                this.HotspotUseDongle = bool.Parse(ReadConfig("HotspotUseDongle", "true").ToString());
                // 是否显示中文打分情况
                this.DisplayScore_ChineseEvalute = bool.Parse(ReadConfig("DisplayScore_ChineseEvalute", "true").ToString());
                // 是否显示英语单词读音打分情况
                this.DisplayScore_EnglistWordEvalute = bool.Parse(ReadConfig("DisplayScore_EnglistWordEvalute", "true").ToString());
                // 是否显示情景会话打分情况
                this.DisplayScore_SituationalDialogues = bool.Parse(ReadConfig("DisplayScore_SituationalDialogues", "true").ToString());
            }
            catch (Exception err)
            {
                Utils.LogUtil.Log.ErrorFormat("GlobalVariables ReadConfig Error[{0}]", err.Message);
            }


        }

        /// <summary>
        /// 读取配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public object ReadConfig(string key, object defaultValue)
        {
            // Returns the raw appSettings string when the key exists, and defaultValue when the
            // key is missing or reading the configuration throws; the result is an object, so
            // callers convert it with ToString before parsing.
            object _result = null;
            try
            {
                _result = ConfigurationSettings.AppSettings[key];
            }
            catch (Exception err)
            {
                Utils.LogUtil.Log.ErrorFormat("ReadConfig Key[{0}] Error[{1}] Stack[{2}]", key, err.Message, err.StackTrace);
                return defaultValue;
            }
            if (_result != null)
            {
                return _result;
            }
            else
            {
                return defaultValue;
            }
        }


        /// <summary>
        /// Created by the first Instance read, and the same object is returned after that, so
        /// settings read by the constructor are not refreshed when the configuration changes.
        /// </summary>
        private static GlobalVariables _globalVar = null;
        public static GlobalVariables Instance
        {
            get
            {
                if (_globalVar == null)
                {
                    _globalVar = new GlobalVariables();
                }
                return _globalVar;
            }
        }

        /// <summary>
        /// 是否显示中文打分情况
        /// </summary>
        public bool DisplayScore_ChineseEvalute { get; set; }

        /// <summary>
        /// 是否显示英语单词读音打分情况
        /// </summary>
        public bool DisplayScore_EnglistWordEvalute { get; set; }


        /// <summary>
        /// The initial Normal survives only when parsing fails before the toolbar assignment; a
        /// missing key still yields Standard.
        /// </summary>
        private MainFormToolBarStyle _mainFormToolBarStyle = MainFormToolBarStyle.Normal;
        public MainFormToolBarStyle MainFormToolBarStyle
        {
            get { return this._mainFormToolBarStyle; }
            set { this._mainFormToolBarStyle = value; }
        }


        private bool _displayGameButton = true;
        public bool DisplayGameButton
        {
            get { return this._displayGameButton; }
            set { this._displayGameButton = value; }
        }

        private bool _hotspotUseDongle = true;
        /// <summary>
        /// 热点Url获取逻辑是否使用加密狗判断
        /// </summary>
        public bool HotspotUseDongle
        {
            get { return _hotspotUseDongle; }
            set { _hotspotUseDongle = value; }
        }

        /// <summary>
        /// Static and independent of the singleton; false until some caller sets it.
        /// </summary>
        private static bool isDongleSuccess = false;
        /// <summary>
        /// 加密狗验证是否成功
        /// </summary>
        public static bool IsDongleSuccess
        {
            get { return isDongleSuccess; }
            set { isDongleSuccess = value; }
        }
        private bool mDisplayScore_SituationalDialogues = true;

        /// <summary>
        /// 主程序分数显示 情景对话
        /// </summary>
        public bool DisplayScore_SituationalDialogues
        {
            get { return mDisplayScore_SituationalDialogues; }
            set { mDisplayScore_SituationalDialogues = value; }
        }



        #endregion

        #region 全屏的参数定义
        /// <summary>
        /// 放屏状态的放大比率
        /// </summary>
        public static double CurrentZoom
        {
            get { return _CurrentZoom; }
            set { _CurrentZoom = value; }
        }


        /// <summary>
        /// 控件默认的Z-Index
        /// </summary>
        public static int ControlIndex
        {
            get { return _ControlIndex; }
        }


        public static int MaskZIndex
        {
            get { return _MaskZIndex; }
        }

        public static int MinZIndex
        {
            get { return 0; }
        }
        #endregion
    }
}
