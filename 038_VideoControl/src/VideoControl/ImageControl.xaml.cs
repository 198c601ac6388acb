/*
 * Shows one picture in a view that can be maximized. Loading takes image entries from a control
 * description or a file path, decodes non-GIF files at a size that fits the screen work area and
 * hands the result to imgSourceImage. Double-clicking, or the close handler, switches between
 * normal and maximized by calling the AnimMax or AnimMin delegates the owning container supplies.
 * IsCanResponse gates each switch, and IsMax flips every time one goes through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ComponentBase;
using ComponentInterface;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace VideoControl
{
    /// <summary>
    /// ImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImageControl : UserControl
    {
        public RoutedEventHandler CloseEventHandler;
        public Func<bool> IsCanResponse;

        private bool isMax;
        public bool IsMax
        {
            get { return isMax; }
            set { isMax = value; }
        }
        public FullScreen AnimMax;
        public Action AnimMin;
        public ImageControl()
        {
            InitializeComponent();
            // A close is routed to the double-click handler with null arguments, so it passes the
            // same gate and toggle as a double-click.
            CloseEventHandler = CloseEventHandler + ((s, e) => { ImageControl_MouseDoubleClick(null, null); });
        }

        public void Load(GroupUIInfo groupUiInfo)
        {
            ImageControlInfo info = groupUiInfo as ImageControlInfo;
            // Each Img entry is resolved through GetMediaPath and loaded in turn into the same
            // imgSourceImage; other entry types add nothing.
            foreach (BasicUIInfo item in info.ControlInfos)
            {
                switch (item.GetUIType())
                {
                    case BasicUIType.Img:
                        ImageInfo iminfo = item as ImageInfo;
                        string imagePath = info.GetMediaPath(iminfo.Source);
                        CreateImage(imagePath);
                        break;
                    case BasicUIType.Lable:
                        LabelInfo labelinfo = item as LabelInfo; break;
                    default:
                        break;
                }
            }
        }

        public void Load(string imagePath)
        {
            // A missing file is ignored and the current image stays.
            if (File.Exists(imagePath))
            {
                CreateImage(imagePath);
            }
        }

        /// <summary>
        /// 创建Image
        /// </summary>
        private void CreateImage(string src)
        {
            // GIF files are handed over as a path and skip the resizing below; the extension test
            // ignores case.
            if (System.IO.Path.GetExtension(src).ToLower().Equals(".gif"))
            {
                imgSourceImage.Source = src;
                return;
            }
            double pw, ph;
            Rect r = SystemParameters.WorkArea;
            pw = r.Width;
            ph = SystemParameters.WorkArea.Height;

            // The bytes are copied to memory and the file is closed at once; each decode below
            // reads its own copy from ms.ToArray().
            FileStream SourceFile = new FileStream(src, FileMode.Open, FileAccess.Read);
            MemoryStream ms = new MemoryStream();
            SourceFile.CopyTo(ms);
            SourceFile.Close();

            double showW, showH;
            // This first decode only supplies PixelWidth and PixelHeight for the fit calculation.
            BitmapImage tempImage = new BitmapImage();
            tempImage.CacheOption = BitmapCacheOption.OnLoad;
            tempImage.BeginInit();
            tempImage.StreamSource = new MemoryStream(ms.ToArray());
            tempImage.EndInit();
            CalculateImageSize(tempImage.PixelWidth, tempImage.PixelHeight, pw, ph, out showW, out showH);

            BitmapImage sourceImage = new BitmapImage();
            sourceImage.CacheOption = BitmapCacheOption.OnLoad;
            sourceImage.BeginInit();
            sourceImage.StreamSource = new MemoryStream(ms.ToArray());
            // The second decode uses the fitted size truncated to whole pixels, so a large photo
            // is kept in memory at screen size rather than full size.
            sourceImage.DecodePixelWidth = (int)showW;
            sourceImage.DecodePixelHeight = (int)showH;
            sourceImage.EndInit();

            //设置image的最大值和最小值
            imgSourceImage.SetImage(sourceImage);
        }


        /// <summary>
        /// 计算等比显示图片尺寸
        /// </summary>
        /// <param name="imageW">图片宽</param>
        /// <param name="imageH">图片高</param>
        /// <param name="controlW">显示控件宽</param>
        /// <param name="controlH">显示控件高</param>
        /// <param name="showW">显示图片宽</param>
        /// <param name="showH">显示图片高</param>
        private void CalculateImageSize(double imageW, double imageH, double controlW, double controlH, out double showW, out double showH)
        {
            if (imageH < 0 || imageW < 0 || controlH < 0 || controlW < 0)
            {
                showW = 0;
                showH = 0;
                return;
            }
            //图片原始大小都小于显示控件的大小，则不缩放  
            if (imageH <= controlH && imageW <= controlW)
            {
                showW = imageW;
                showH = imageH;
                return;
            }
            //如果图片原始比例大于控件比例，则根据控件宽度进行缩放   
            if (imageW / imageH > controlW / controlH)
            {
                showW = controlW;
                showH = imageH * controlW / imageW;
            }
            //否则，根据控件高度进行缩放   
            else
            {
                showH = controlH;
                showW = imageW * controlH / imageH;
            }
        }

        //动画保持添加标志
        private void ImageControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // When the owner refuses a response, nothing changes, IsMax included.
            if (IsCanResponse != null && !IsCanResponse()) { return; }
            if (IsMax)
            {
                if (this.AnimMin != null) this.AnimMin();
            }
            else
            {
                IBaseActionStyle action = null;
                // The action slot only satisfies the FullScreen signature; whatever it receives is
                // not used here.
                if (this.AnimMax != null) this.AnimMax(ref action);
            }
            IsMax = !IsMax;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            if (IsMax)
            {
                if (this.AnimMin != null) { this.AnimMin(); }
            }
        }

        public void SetExitBtnVisible()
        {
            // Insets the viewbox by 50 at the sides and 20 at top and bottom while both close
            // buttons are shown.
            viewbox.Margin = new Thickness(50, 20, 50, 20);
            btnCloseLeft.Visibility = Visibility.Visible;
            btnCloseRight.Visibility = Visibility.Visible;
        }
    }
}
