/*
 * Holds whiteboard-wide drawing state in one lazily created instance: a color string for the
 * normal pen and the currently active pen, plus small holders for a pen group and an erase mode.
 */
using System.Windows;
using System.Windows.Controls;
using Model;

namespace WhiteboardModel
{
    /// <summary>
    /// 白板的各类全局变量
    /// </summary>
    public class PageGlobalVariables
    {
        public PageGlobalVariables()
        {
            // Gives CurrentPen a default, so readers get a non-null pen until a caller assigns
            // another.
            _CurrentPen = new PenInfo();
        }

        private static PageGlobalVariables _PageGlobalVariables;
        public static PageGlobalVariables Instance
        {
            get
            {
                if (_PageGlobalVariables == null)
                {
                    _PageGlobalVariables = new PageGlobalVariables();
                }
                return _PageGlobalVariables;
            }
        }

        public string NormalPenColorRgbValue
        {
            get;
            set;
        }

        /// <summary>
        /// 当前激活的笔
        /// </summary>
        private PenInfo _CurrentPen;
        public PenInfo CurrentPen
        {
            get { return _CurrentPen; }
            set { _CurrentPen = value; }
        }
    }

    public class PenInfo
    {
        public PenGroupType PenGroup { get; set; }
    }

    public class EraserInfo
    {
        public EraseModeType EraseMode { get; set; }
    }
}
