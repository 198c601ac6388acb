/*
 * Models one word cell on a writing panel: the character text and its pinyin, the ink strokes
 * drawn for it, an insert rectangle, layout sizes and font settings. Changes are reported through
 * PropertyChanged, and selection is held in a dependency property. A cell is either a normal word,
 * positioned by the bounding box of its strokes, or an insert placeholder, positioned by
 * InsertRect. ActualRect picks between the two, and CompareTo uses it to sort cells into rows read
 * left to right. When an IWordsPanel is attached, its language picks fonts and margins and its
 * pinyin switch drives ShowPingYin.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;

using Model;
using Utils;
using CALLANIX.Model;
using System.Linq;

namespace Model
{
    public class WordInfo : DependencyObject, IComparable, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 汉字
        /// </summary>
        string mWord = string.Empty;
        /// <summary>
        /// 拼音
        /// </summary>
        string mPinyin = string.Empty;

        /// <summary>
        /// These are public fields, so assignments raise no change notification; row and column are
        /// the numbers that ToString appends.
        /// </summary>
        public int startPt = 0;
        public int endPt = 0;
        public int row = 0;
        public int column = 0;

        /// <summary>
        /// 序号
        /// </summary>
        int mIndex = -1;

        /// <summary>
        /// True for an insert placeholder: ActualRect then returns InsertRect instead of the stroke
        /// bounds, and BorderColor turns red.
        /// </summary>
        private bool mInsert = false;
        /// <summary>
        /// 笔画
        /// </summary>
        StrokeCollection mStrokeCollection = new StrokeCollection();

        /// <summary>
        /// Every read of BorderColor returns this same brush and recolours it in place. Anyone
        /// holding the brush sees its colour change when insert mode changes and BorderColor is
        /// read again.
        /// </summary>
        SolidColorBrush mBrush = new SolidColorBrush();

        /// <summary>
        /// 插入坐标
        /// </summary>
        Rect mInsertRect = new Rect();
        /// <summary>
        /// 面板
        /// </summary>
        IWordsPanel mPanel = null;

        double mWidth = 0;

        double mHeight = 0;

        WordInfo mTag;
        /// <summary>
        /// 列间隔
        /// </summary>
        private double _whiteSpace = 2.0;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registered under the name IsSelected with default false. It backs IsSelected, so
        /// selection changes reach WPF bindings through the dependency property system rather than
        /// PropertyChanged.
        /// </summary>
        public static DependencyProperty IsSelectededProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(WordInfo), new PropertyMetadata(false));

        public event MouseButtonEventHandler MouseDowndHadler;
        /// <summary>
        /// Creates a detached normal word with empty text; with no panel, ShowPingYin, Margin and
        /// the fonts fall back to local values.
        /// </summary>
        public WordInfo()
        {           
                     
        }
        public WordInfo(IWordsPanel panel, string word)
        {
            mWord = word;
            mPanel = panel;
        }

        public void Dispose()
        {
            // Only the panel reference is dropped; strokes and cached fonts remain. Later reads of
            // ShowPingYin and Margin use the panel-less defaults.
            mPanel = null;
        }
        
        /// <summary>
        /// Switching this after construction moves ActualRect between the stroke bounds and
        /// InsertRect.
        /// </summary>
        public bool InsertStat {
            get { 
                return mInsert; 
            }
            set {
                mInsert = value;
            }
        }

       


        /// <summary>
        /// Creates an insert placeholder with no word text. Its position must come from InsertRect,
        /// because ActualRect ignores the strokes in this mode.
        /// </summary>
        public WordInfo(IWordsPanel panel)
        {
            mInsert = true;
            mPanel = panel;
        }

        #region IComparable 成员
        /// <summary>
        /// Array.Sort(arr)用到，用于实现arr的递增排序
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Any object that is not a WordInfo, including null, gets -1, which places this word
            // before it.
            if (!(obj is WordInfo))
            {
                return -1;
            }

            WordInfo cmp = obj as WordInfo;
            // Two cells are on different rows when one's top lies lower than three quarters of the
            // way down the other. Example: this Y=100, H=40 against another cell at Y=20, H=40
            // gives 100 > 20+30, so the result is 1. Against another cell at Y=80, neither test
            // holds (100 < 110, and 130 is not below 80), so the left edges are compared.
            if (this.ActualRect.Y > cmp.ActualRect.Y + cmp.ActualRect.Height * 3/4)
            {
                return 1;
            }
            else if (this.ActualRect.Y + this.ActualRect.Height * 3 / 4 < cmp.ActualRect.Y)
                return -1;
            else
                return this.ActualRect.Left.CompareTo(cmp.ActualRect.Left);
            
        }
        #endregion

        #region

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Word and PingYin raise their own notifications. Strokes has no setter and the
            // collection is emptied in place, so its change is announced by hand.
            mStrokeCollection.Clear();
            Word = string.Empty;
            PingYin = string.Empty;
            NotifyPropertyChanged("Strokes");
        }
        /// <summary>
        /// 笔画
        /// </summary>
        public StrokeCollection Strokes
        {
            // The same StrokeCollection serves for the object's whole life. Callers add strokes to
            // it directly, and ClientRect reads its bounds fresh each time.
            get 
            {
                return mStrokeCollection;
            }
           
        }


        public WordInfo Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                mTag = value;

                NotifyPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public int Index {
            get {
                return mIndex;
            }
            set {
                mIndex = value;
                NotifyPropertyChanged("Index");
            }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public double Width {
            get {
                return mWidth;
            }
            set {
                mWidth = value;
                NotifyPropertyChanged("Width");
            }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public double Height
        {
            get
            {
                return mHeight;
            }
            set
            {
                mHeight = value;
                NotifyPropertyChanged("Height");
            }
        }

        /// <summary>
        /// 插入坐标
        /// </summary>
        public Rect InsertRect {
            get {
                return mInsertRect;
            }
            set {
                mInsertRect = value;
                NotifyPropertyChanged("InsertRect");
            }
        }

        /// <summary>
        /// 汉字
        /// </summary>
        public string Word
        {
            get
            {

                return mWord;

            }
            set
            {
                mWord = value;
                NotifyPropertyChanged("Word");
            }
        }

        public override string ToString()
        {
            // Example: Content "sky", row 2 and column 3 give "sky_2_3"; Content is the pinyin
            // when the local pinyin flag is set.
            return Content
                + "_" +
                row.ToString() +
                "_" +
                column.ToString();
        }
        /// <summary>
        /// 拼音
        /// </summary>
        public string PingYin
        {
            get
            {
                // A stored value ending in a digit from 0 to 4, such as "ma3", is taken as
                // numbered pinyin and passed through PinYinUtil.ConvertToPy. Any other value, or
                // any exception during conversion, returns the stored text unchanged.
                if (!string.IsNullOrEmpty(mPinyin))
                {
                    try
                    {
                        string textCopy = mPinyin.Clone().ToString();
                        char lastChar = textCopy[textCopy.Length - 1];
                        if (lastChar >= '0' && lastChar <= '4')
                        {
                            return PinYinUtil.ConvertToPy(PinYinUtil.GetHtPinyin(), textCopy);
                        }
                    }
                    catch (Exception)
                    {
                        return mPinyin;
                    }
                }
                return mPinyin;
            }
            set
            {
                // The raw value is stored and the conversion runs on every read; GetLorriRoPY
                // returns the raw form.
                mPinyin = value;
                NotifyPropertyChanged("PingYin");
            }
        }
        /// <summary>
        /// 拼音
        /// </summary>
        /// <returns></returns>
        public string GetLorriRoPY()
        {
            // Returns the stored pinyin without the tone-number conversion that PingYin applies.
            return mPinyin;
        }

        /// <summary>
        /// 添加边距
        /// </summary>
        public System.Windows.Thickness Margin
        {
            get
            {
                // Chinese text gets no left margin, while every other language, and a word with no
                // panel, gets 10 units on the left; the top margin is 5 either way.
                if (mPanel != null && mPanel.TextLanguage == WordLanguage.WL_Chinese)
                    return new Thickness(0, 5, 0, 0);
                else
                    return new Thickness(10, 5, 0, 0);
            }
        }

        FontFamily _fontFamily;
        /// <summary>
        /// 文本字体
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                // The font is chosen once, on first read, from the panel's language and then
                // cached. A later language change does not alter it unless a font is assigned.
                if (_fontFamily == null)
                {
                    if (mPanel != null && mPanel.TextLanguage == WordLanguage.WL_Chinese)
                        _fontFamily = new FontFamily("楷体,楷体_GB2312,宋体");
                    else
                        _fontFamily = new FontFamily("Arial,Times New Roman");
                }
                return _fontFamily;
            }
            set
            {
                _fontFamily = value;
                NotifyPropertyChanged("FontFamily");
            }
        }

        double _fontSize = 48;
        /// <summary>
        /// 文本字体大小
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                NotifyPropertyChanged("FontSize");
            }
        }
        FontFamily _pyFontFamily;
        /// <summary>
        /// 拼音字体
        /// </summary>
        public FontFamily PYFontFamily
        {
            get
            {
                if (_pyFontFamily == null)
                {
                    // This tests the local mShowPingYin field, not the ShowPingYin property, so
                    // the panel's pinyin switch alone does not pick the pinyin font; the choice is
                    // cached after the first read.
                    if (mShowPingYin || (mPanel != null && mPanel.TextLanguage == WordLanguage.WL_Chinese))
                        _pyFontFamily = new FontFamily("GB Pinyinok-C,Arial,Times New Roman");
                    else
                        _pyFontFamily = new FontFamily("Arial,Times New Roman");
                }
                return _pyFontFamily;
            }
            set
            {
                _pyFontFamily = value;
                NotifyPropertyChanged("PYFontFamily");
            }
        }

        double _pyFontSize = 16;
        /// <summary>
        /// 拼音字体大小
        /// </summary>
        public double PYFontSize
        {
            get { return _pyFontSize; }
            set
            {
                _pyFontSize = value;
                NotifyPropertyChanged("PYFontSize");
            }
        }

        double mPYWidth = 30;
        /// <summary>
        /// 拼音框宽度
        /// </summary>
        public double PYWidth
        {
            get { return mPYWidth; }
            set
            {
                mPYWidth = value;
                NotifyPropertyChanged("PYWidth");
            }
        }

        double mPYHeight = 18;
        /// <summary>
        /// 拼音框高度
        /// </summary>
        public double PYHeight
        {
            get { return mPYHeight; }
            set
            {
                mPYHeight = value;
                NotifyPropertyChanged("PYHeight");
            }
        }

        /// <summary>
        /// 字内容
        /// </summary>
        public string Content
        {
            get
            {
                // Content, ContentFontFamily and ContentFontSize all test the local field. They
                // follow the ShowPingYin setter, but not the panel's switch that the ShowPingYin
                // getter reports.
                if (mShowPingYin) return PingYin;
                else return Word;
            }
        }
        /// <summary>
        /// 字体
        /// </summary>
        public FontFamily ContentFontFamily
        {
            get
            {
                if (mShowPingYin) return PYFontFamily;
                else return FontFamily;
            }
        }
        /// <summary>
        /// 字号
        /// </summary>
        public double ContentFontSize
        {
            get
            {
                // Fixed sizes: 24 for pinyin and 28 for characters. FontSize and PYFontSize have
                // no effect here.
                return mShowPingYin ? 24 : 28;
            }
        }
        /// <summary>
        /// 是否是选中的
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectededProperty);
            }
            set
            {
                SetValue(IsSelectededProperty, value);
            }
        }

        bool mShowPingYin = false;
        /// <summary>
        /// 是否显示拼音
        /// </summary>
        public bool ShowPingYin
        {
            get
            {
                // With a panel attached, the getter reports the panel's switch. Assigning this
                // property then changes Content but not what the getter returns.
                if (mPanel != null)
                {
                    return mPanel.ShowPinYin;
                }
                else
                {
                    return mShowPingYin;
                }
            }
            set
            {
                mShowPingYin = value;
                NotifyPropertyChanged("ShowPingYin");
            }
        }

        /// <summary>
        /// 笔画边框颜色
        /// </summary>
        public Brush BorderColor
        {
            get
            {
                // Insert placeholders are outlined in red, and normal words in the fixed colour
                // with RGB 110, 178, 0.
                if (mInsert)
                {
                    mBrush.Color = Colors.Red;
                }
                else
                {
                    mBrush.Color = Color.FromArgb(255, 110, 178, 0);
                }
                return mBrush;
            }
        }

        /// <summary>
        /// 笔画边框
        /// </summary>
        public Rect ClientRect
        {
            get
            {
                return GetStrokeRect(mStrokeCollection);
            }
        }

        /// <summary>
        /// 取得笔画集的边框
        /// </summary>
        /// <param name="strokes"></param>
        /// <returns></returns>
        public static Rect GetStrokeRect(StrokeCollection strokes)
        {
            // An empty collection gives Rect.Empty, which is what ActualRect returns for a normal
            // word with no strokes yet.
            return strokes.GetBounds();
        }
        /// <summary>
        /// 真实的坐标
        /// </summary>
        public Rect ActualRect
        {
            get
            {
                if (!InsertStat)
                {
                    return ClientRect;
                }
                else
                {
                    return InsertRect;
                }
            }
        }

        /// <summary>
        /// 被选中的区域
        /// </summary>
        public Rect SelectedRect
        {
            get
            {
                double left = 5, top = 5;
                Rect rect = new Rect();
                // An empty ActualRect, meaning a normal word with no strokes, falls back to
                // InsertRect.
                if (ActualRect.IsEmpty)
                {
                    rect = InsertRect;
                }
                else
                {
                    rect = ActualRect;
                }

                // The rect grows by up to 5 on each side, but the padding shrinks near the origin,
                // so a non-negative X or Y never goes below 0. Example: X=3, Y=20, W=40, H=50
                // gives left 3 and top 5, so the result is X=0, Y=15, W=46, H=60. The default
                // InsertRect (0,0,0,0) stays unchanged.
                left = Math.Min(rect.X, left);
                top = Math.Min(rect.Y, top);
                rect.X -= left;
                rect.Y -= top;
                rect.Width += left * 2;
                rect.Height += top * 2;
                return rect;
            }
        }

        #endregion

        /// <summary>
        /// True only for the nine ASCII marks listed; letters, digits, spaces and full-width
        /// punctuation all return false.
        /// </summary>
        public static bool IsSymbolic(char c)
        {
            switch (c)
            {
                case '.':
                case '?':
                case '!':
                case ';':
                case ':':
                case '/':
                case '\\':
                case '-':
                case ',':
                    {
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Column spacing, 2.0 by default, with change notification.
        /// </summary>
        public double WhiteSpace
        {
            get
            {
                return _whiteSpace;
            }
            set
            {
                _whiteSpace = value;
                this.NotifyPropertyChanged("WhiteSpace");
            }
        }
    }

    /// <summary>
    /// 文本面板
    /// </summary>
    public interface IWordsPanel
    {
        /// <summary>
        /// 获取或设置文本语言
        /// </summary>
        WordLanguage TextLanguage
        {
            // Read by WordInfo to choose between Chinese and other fonts and margins.
            get;
            set;
        }

        /// <summary>
        /// 拼音开关
        /// </summary>
        bool ShowPinYin
        {
            // Returned by WordInfo.ShowPingYin whenever the word has a panel attached.
            get;
            set;
        }

        /// <summary>
        /// 菜单数据源
        /// </summary>
        ObservableCollection<MenuItem> MenuSource
        {
            get;
            set;
        }

    }
}
