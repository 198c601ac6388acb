/*
 * Keeps eraser settings (erase mode, size and cursor image) as WPF dependency properties, so they
 * can be bound or styled, and raises EraserImageChanged when the image is assigned through its
 * property.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteboardModel
{
    /// <summary>
    /// 橡皮擦
    /// </summary>
    public class WhiteboardEraser : DependencyObject
    {
        #region 依赖属性

        /// <summary>
        /// 擦除方法 
        /// </summary>
        public static readonly DependencyProperty EraseModeProperty = DependencyProperty.Register("EraseMode", typeof(WhiteboardEraseMode), typeof(WhiteboardEraser));
        public WhiteboardEraseMode EraseMode
        {
            get { return (WhiteboardEraseMode)GetValue(EraseModeProperty); }
            set { this.SetValue(EraseModeProperty, value); }
        }


        /// <summary>
        /// 尺寸 
        /// </summary>
        public static readonly DependencyProperty EraserSizeProperty = DependencyProperty.Register("EraserSize", typeof(Size), typeof(WhiteboardEraser));
        public Size EraserSize
        {
            get { return (Size)GetValue(EraserSizeProperty); }
            set { this.SetValue(EraserSizeProperty, value); }
        }

        /// <summary>
        /// 橡皮擦的鼠标指针图标
        /// </summary>
        public static readonly DependencyProperty EraserImageProperty = DependencyProperty.Register("EraserImage", typeof(Image), typeof(WhiteboardEraser));
        /// <summary>
        /// EraserImageChanged is raised only from this setter, after SetValue. A value applied by a
        /// binding, a style or a direct SetValue call changes the property without raising it, and
        /// assigning the same image again still raises it.
        /// </summary>
        public Image EraserImage
        {
            get { return (Image)GetValue(EraserImageProperty); }
            set
            {
                this.SetValue(EraserImageProperty, value);
                if (EraserImageChanged != null)
                {
                    this.EraserImageChanged();
                }
            }
        }
        #endregion  

        #region 构造函数
        public WhiteboardEraser()
        {

        }

        /// <summary>
        /// Assigns through the CLR setters, so the image setter's event check runs here too; no
        /// handler can be attached before the constructor returns, so nothing is raised.
        /// </summary>
        public WhiteboardEraser(WhiteboardEraseMode mode, Size size, Image image)
        {
            this.EraseMode = mode;
            this.EraserSize = size;
            this.EraserImage = image;
        }

        #endregion

        #region Event
        /// <summary>
        /// 橡皮擦鼠标指针
        /// </summary>
        public event EraserPropertyChanged EraserImageChanged;
        #endregion

    }
}
