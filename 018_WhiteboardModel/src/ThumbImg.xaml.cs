/*
 * Shows a resource-library thumbnail card and turns it into drag or open data. ThumbImg holds a
 * resource index or word item plus a content type. A left press on the image has
 * GetDataTransporter pack them into a DataTransporter for the drag helper, then raises
 * PreviewSelectedChang. The open button raises OpenCard with a freshly built transporter, and the
 * delete button raises DeleteThumbImg. The CardName setter shortens long names with
 * StringExt.bSubstring, which cuts by a width count in which characters with a nonzero high UTF-16
 * byte count double. SaveThumbAsTempFile decodes a Base64 image to a file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using ResourceIO;
using Model;
using MelroFen.Localization;
using System.Collections.Generic;

namespace WhiteboardModel
{
    public static class StringExt
    {
        /// <summary>
        /// Returns the longest prefix whose width count does not exceed length. A UTF-16 code unit
        /// counts 1 when its high byte is zero (such as ASCII) and 2 otherwise (such as CJK). The
        /// out value i receives the number of bytes kept. A length of zero or less gives an empty
        /// string with i = 0.
        /// </summary>
        public static string bSubstring(this string s, int length, out int i)
        {
            byte[] bts = System.Text.Encoding.Unicode.GetBytes(s);
            int nameLen = 0;
            i = 0;
            // Even indexes are low bytes and always add 1. Odd indexes are high bytes and add 1
            // only when nonzero. The loop stops as soon as the count reaches length or the bytes
            // run out.
            while (i < bts.GetLength(0) && nameLen < length)
            {
                if (i % 2 == 0)
                {
                    nameLen += 1;
                }
                else
                {
                    if (bts[i] > 0)
                    {
                        nameLen += 1;
                    }
                }
                i += 1;
            }

            // An odd i means the loop stopped right after a low byte, leaving half a code unit;
            // the byte length is always even, so bts[i] is in range. A nonzero high byte marks a
            // wide character that would exceed the count, so it is dropped (i - 1). A zero high
            // byte belongs to a narrow character and is kept (i + 1). Example: "ab中" with length 3
            // stops at i = 5; the high byte of 中 is nonzero, so i becomes 4 and "ab" is returned.
            if (i % 2 == 1)
            {
                if (bts[i] > 0)
                    i = i - 1;
                else
                    i = i + 1;
            }

            return System.Text.Encoding.Unicode.GetString(bts, 0, i);
        }
    }

    /// <summary>
    /// Interaction logic for ThumbImg.xaml
    /// </summary>
    public partial class ThumbImg : UserControl
    {
        #region 属性
        /// <summary>
        /// 数据类型
        /// </summary>
        public DataContentType ThumbContentType { get; set; }

        /// <summary>
        /// 卡片缩略图的外框宽度
        /// </summary>
        private const double sBorderThickness = 4.0;

        /// <summary>
        /// 资源索引信息
        /// </summary>
        private ResourceIndex mResourceIndex;
        /// <summary>
        /// 资源索引信息
        /// </summary>
        public ResourceIndex ResourceIndex
        {
            set
            {
                mResourceIndex = value;
            }
            get
            {
                return mResourceIndex;
            }
        }

        /// <summary>
        /// Used only for Words content, where GetDataTransporter passes it into the transporter
        /// unchanged.
        /// </summary>
        public Dictionary.WordItem WordResource { set; get; }

        private bool IsDrag = false;

        private bool isLoaded;

        private string _imgSrc = "";
        /// <summary>
        /// 卡片路径
        /// </summary>
        public string ImgSrc
        {
            get
            {
                return _imgSrc;
            }
            set
            {
                // A path that does not exist is ignored, so the previous path and image stay in
                // place. An existing path is loaded as an absolute URI.
                if (File.Exists(value))
                {
                    _imgSrc = value;
                    thumb.Source = new BitmapImage(new Uri(_imgSrc, UriKind.Absolute));
                }
            }
        }

        private BitmapImage _imgSource;

        /// <summary>
        /// 卡片缩略图
        /// </summary>
        public BitmapImage ImgSource
        {
            // Writes thumb.Source directly, so whichever of ImgSrc or ImgSource was set last
            // decides the image shown.
            set
            {
                _imgSource = value;
                thumb.Source = value;
            }
            get
            {
                return _imgSource;
            }
        }

        private string _cardName = "";
        /// <summary>
        /// 资源文件的名称
        /// </summary>
        public string CardName
        {
            set
            {
                // Null or an unchanged name is ignored, so the tooltip and label are rebuilt only
                // on a real change.
                if ((value != null) && (!value.Equals(_cardName)))
                {
                    _cardName = value;
                    txt_cardName.ToolTip = _cardName;

                    //以字节数为界限显示标题。而且英文与中文个数也进行区分。
                    byte[] arrUnicode = System.Text.Encoding.Unicode.GetBytes(_cardName);
                    int sum = 0;
                    //截取会出现无法识别的字符
                    if (ThemeManager.Instance.Theme.Name.ToUpper() == "UIGHUR")
                    {
                        if (arrUnicode.Length > 15)
                        {
                            txt_cardName.Text = _cardName.bSubstring(10, out sum);
                            if (sum < arrUnicode.Length)
                            {
                                txt_cardName.Text += "...";
                            }
                        }
                        else
                        {
                            txt_cardName.Text = _cardName;
                        }
                    }
                    else
                    {
                        if (arrUnicode.Length > 20)
                        {
                            txt_cardName.Text = _cardName.bSubstring(14, out sum);
                            // The ellipsis is added only when bytes were really dropped. Example:
                            // 12 ASCII letters are 24 bytes, which is over 20, but they count only
                            // 12, so all 24 bytes are kept and no "..." is added. 11 CJK
                            // characters (22 bytes) keep 7 characters, or 14 bytes, and do get
                            // "...".
                            if (sum < arrUnicode.Length)
                            {
                                txt_cardName.Text += "...";
                            }
                        }
                        else
                        {
                            txt_cardName.Text = _cardName;
                        }
                    }

                }
            }
            get { return _cardName; }
        }

        private bool _selected = false;
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        private bool _canDelete = false;

        /// <summary>
        /// 是否删除卡片
        /// </summary>
        public bool CanDelete
        {
            get { return _canDelete; }
            set { _canDelete = value; }
        }

        /// <summary>
        /// Kept separately from ResourceIndex; GetDataTransporter and the open button read only
        /// ResourceIndex.
        /// </summary>
        private ResourceIndex _resIdx;

        ///<summary>
        ///同一作者的诗词卡片需要显示
        ///</summary>
        public ResourceIndex CardResIdx { get { return _resIdx; } set { _resIdx = value; } }

        /// <summary>
        /// 缩略图保存的临时文件路径
        /// </summary>
        public string ThumbFilePath { get; set; }

        #endregion

        #region 构造函数

        private Point? mDragStartPoint = new Point?(new Point());

        public ThumbImg()
        {
            InitializeComponent();

            //设置保存临时文件路径
            ThumbFilePath = DirectoryStructure.TempPath + "\\ResLibTemp\\ThumbTemp\\";

            // The drag helper is bound to the thumb image. Its DragDropDatas is replaced on every
            // left press in thumb_MouseLeftButtonDown.
            mycustomHelper = new Utils.CustomDragDropHelper(thumb);
        }

        #region 鼠标进入和离开事件
        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void thumb_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        #endregion


        #region 鼠标拖拽操作

        public event EventHandler PreviewSelectedChang;
        public event EventHandler DeleteThumbImg;

        public event EventHandler LoadCompleted;

        /// <summary>
        /// Drag data is rebuilt on every press and is null for content types that
        /// GetDataTransporter does not handle. Selected turns true only after PreviewSelectedChang
        /// has run, so handlers still see the old value.
        /// </summary>
        private void thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mycustomHelper.DragDropDatas = GetDataTransporter();

            if(PreviewSelectedChang != null)
            {
                PreviewSelectedChang(this, null);
            }

            Selected = true;
        }

        /// <summary>
        /// Preview events tunnel from the root down, so a press of any mouse button anywhere inside
        /// the control, including on child buttons, shows the open button before the children
        /// react.
        /// </summary>
        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {            
            base.OnPreviewMouseDown(e);
            this.btnOpen.Visibility = System.Windows.Visibility.Visible;            
        }

        Utils.CustomDragDropHelper mycustomHelper;

        /// <summary>
        /// Every content type without a case here, such as the network card and collection types,
        /// returns null, which means no drag data and no OpenCard.
        /// </summary>
        private DataTransporter GetDataTransporter()
        {
            //根据不同的资源类型进行组装，返回资源给拖放框处理。
            DataTransporter dataTransporter = null;
            switch (ThumbContentType)
            {
                // Evaluation cards are accepted only when the index Code is "advanceCard". The
                // index is wrapped in a new ResourceObject without loading anything.
                case DataContentType.SingEvalCard:
                    if (mResourceIndex == null)
                        return null;
                    if (mResourceIndex != null && mResourceIndex.Code == "advanceCard")
                    {
                        ResourceObject resObjEv = new ResourceObject();
                        resObjEv.IndexInfo = mResourceIndex;
                        dataTransporter = new DataTransporter();
                        dataTransporter.ContentType = this.ThumbContentType;
                        dataTransporter.ResourceObject = resObjEv;
                        return dataTransporter;
                    }
                    else
                        return null;

                // A Poem is constructed from just the index title and author.
                case DataContentType.PoemCard:
                    if (mResourceIndex != null)
                    {
                        dataTransporter = new DataTransporter();
                        dataTransporter.ContentType = this.ThumbContentType;
                        dataTransporter.PoemObj = new Poem(mResourceIndex.Title, mResourceIndex.Author);
                        return dataTransporter;
                    }
                    else
                        return null;

                case DataContentType.StardardCard:
                    if (mResourceIndex == null)
                    {
                        return null;
                    }
                    // Standard cards are loaded through ResourceAccess on each call; a null load
                    // gives no transporter.
                    ResourceObject resObj = ResourceAccess.GetResourceObject(mResourceIndex, null, true, null);
                    if (resObj == null)
                        return null;
                    dataTransporter = new DataTransporter();
                    dataTransporter.ContentType = this.ThumbContentType;
                    dataTransporter.ResourceObject = resObj;
                    return dataTransporter;

                // Word entries always produce a transporter, with an empty DataID and whatever
                // WordResource holds, null included.
                case DataContentType.Words:
                    dataTransporter = new DataTransporter();
                    dataTransporter.ContentType = this.ThumbContentType;
                    dataTransporter.DataID = string.Empty;
                    dataTransporter.WordResource = this.WordResource;
                    return dataTransporter;

                default:
                    return null;
            }
        }

        #endregion

        public event EventHandler OpenCard;

        /// <summary>
        /// 直接打开课件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The transporter is passed as the event sender with null args, so OpenCard
                // handlers must cast sender rather than expect this control. Exceptions, for
                // example from loading a standard card, are logged and swallowed.
                DataTransporter dtrans = GetDataTransporter();
                if (dtrans == null)
                    return;
                if (OpenCard != null)
                {
                    OpenCard(dtrans, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("资源库缩略图打开资源出错.", ex);
            }
        }


        /// <summary>
        /// 鼠标在资源库的移动捕获
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void thumb_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void thumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases any mouse capture the image holds once the left button comes up.
            thumb.ReleaseMouseCapture();
        }

        #endregion

        private void btn_thumbDel_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteThumbImg != null)
            {
                DeleteThumbImg(this, null);
            }
        }

        /// <summary>
        /// 将在线云资源的以Bitmap转为Base64编码之后的字符串保存为临时缩略图文件
        /// ThumbFilePath+指纹.jpeg
        /// </summary>
        /// <param name="sourceFileBase64String"></param>
        /// <param name="targetFileName"></param>
        /// <returns></returns>
        public string SaveThumbAsTempFile(string sourceFileBase64String, string targetFileName)
        {
            try
            {
                // Only the ThumbFilePath folder is created here. The image is written to
                // targetFileName exactly as passed; it is not joined with ThumbFilePath.
                if (!Directory.Exists(ThumbFilePath))
                {
                    Directory.CreateDirectory(ThumbFilePath);
                }
                // A decode or save failure shows a message box but still returns targetFileName,
                // so a returned path does not prove the file exists. Only a failure outside this
                // block, such as creating the folder, returns an empty string.
                try
                {
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(sourceFileBase64String));
                    System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                    img.Save(targetFileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("保存缩略图出错");
                }
                return targetFileName;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        #region calFontWidthHeigth

        /// <summary>
        /// 计算字符串在在textbos中的宽高 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="face">字体类型</param>
        /// <param name="fontsize">字体大小</param>
        /// <returns></returns>
        private double CalStringWidth(string source, Typeface face, double fontsize)
        {
            GlyphTypeface gface;
            face.TryGetGlyphTypeface(out gface);
            double width = 0;

            // Without a glyph typeface, or with a null or empty string, the width is 0.
            if (gface == null || string.IsNullOrEmpty(source))
                return width;
            foreach (Char ch in source)
            {
                ushort glyphValue;
                // A character missing from the map leaves glyphValue at 0, so glyph 0's advance is
                // used. Advances are in em units and scaled by fontsize: 0.5 em at size 20 adds
                // 10.
                gface.CharacterToGlyphMap.TryGetValue((int)ch, out glyphValue);
                width += (gface.AdvanceWidths[glyphValue] * fontsize);
            }
            return width;
        }
        #endregion 

    }
}
