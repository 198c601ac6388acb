/*
 * Shows a text note on a book page as a pop button plus a note panel from the control template
 * that opens beside it. CreatePopButton reads the note file into Title and NoteContent. After
 * that, the change callbacks of those properties write edits back to disk: a new title renames the
 * file and new content rewrites it. The isInit flag keeps the initial load from causing those
 * writes. Once loaded, a mouse-up repositions the panel so it stays on the page, and the
 * CollapseNote command deselects the control.
 */
using System;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using ComponentInterface;
using ComponentBase;
using System.IO;
using System.Text.RegularExpressions;

namespace VideoControl
{
    public class NoteControlContainer : BaseControl
    {
        private ViewPlayType mViewPlayType;
        private NoteControlInfo ctrlInfo;
        private string _fileName;

        static NoteControlContainer()
        {
            // Makes the control take its template from the theme style keyed by this type, which
            // the Loaded and margin code expect to contain NoteControl and NoteControlPanel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NoteControlContainer), new FrameworkPropertyMetadata(typeof(NoteControlContainer)));
        }

        /// <summary>
        /// Note路径
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        /// <summary>
        /// Control标题
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NoteControlContainer), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(SaveNoteTitle)));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// Note内容
        /// </summary>
        public static readonly DependencyProperty NoteContentProperty = DependencyProperty.Register("NoteContent", typeof(string), typeof(NoteControlContainer), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(SaveNoteContent)));

        public string NoteContent
        {
            get { return (string)GetValue(NoteContentProperty); }
            set { SetValue(NoteContentProperty, value); }
        }

        /// <summary>
        /// Note高度
        /// </summary>
        public static readonly DependencyProperty NoteControlHeightProperty = DependencyProperty.Register("NoteControlHeight", typeof(double), typeof(NoteControlContainer), new UIPropertyMetadata(200.0d));

        public double NoteControlHeight
        {
            get { return (double)GetValue(NoteControlHeightProperty); }
            set { SetValue(NoteControlHeightProperty, value); }
        }

        /// <summary>
        /// Note宽度
        /// </summary>
        public static readonly DependencyProperty NoteControlWidthProperty = DependencyProperty.Register("NoteControlWidth", typeof(double), typeof(NoteControlContainer), new UIPropertyMetadata(240.0d));

        public double NoteControlWidth
        {
            get { return (double)GetValue(NoteControlWidthProperty); }
            set { SetValue(NoteControlWidthProperty, value); }
        }

        /// <summary>
        /// Note显示隐藏的属性
        /// </summary>
        public static readonly DependencyProperty NoteVisibileProperty = DependencyProperty.Register("IsNoteVisibile", typeof(bool), typeof(NoteControlContainer), new UIPropertyMetadata(false));

        public bool IsNoteVisibile
        {
            get { return (bool)GetValue(NoteVisibileProperty); }
            set { SetValue(NoteVisibileProperty, value); }
        }
        //标志控件是否第一次加载Note
        private bool isInit = true;
        /// <summary>
        /// Note关闭命令
        /// </summary>
        public static RoutedCommand CollapseNote = new RoutedCommand();

        #region Construct function

        public NoteControlContainer(IControlCreator creator)
            : base(creator)
        {
            // Handlers are attached on Loaded because the template parts looked up there exist
            // only once the template is applied.
            this.Loaded += new RoutedEventHandler(NoteControlContainer_Loaded);
        }

        public NoteControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
            this.Loaded += new RoutedEventHandler(NoteControlContainer_Loaded);
        }

        #endregion

        #region Init
        protected override void Init()
        {
            base.Init();

            if (null != TB_WidgetName)
            {
                TB_WidgetName.Text = GetWidgetName(this.GetControlInfo(), this);
            }
            // Raises this control one step in z-order among its panel siblings.
            Panel.SetZIndex(this, Panel.GetZIndex(this) + 1);
        }

        //控件加载时，从Template中逐层查找出子控件
        private void NoteControlContainer_Loaded(object sender, RoutedEventArgs e)
        {
            ContentControl noteCtrl = (ContentControl)this.Template.FindName("NoteControl", this);
            // The panel lives in the NoteControl's own template, hence the second lookup through
            // noteCtrl.
            Grid panel = (Grid)noteCtrl.Template.FindName("NoteControlPanel", noteCtrl);
            if (null != panel)
            {
                panel.MouseMove += new System.Windows.Input.MouseEventHandler(panel_MouseMove);
            }
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(NoteControlContainer_MouseUp);
            //添加Note相关按钮的事件
            this.CommandBindings.Add(new CommandBinding(CollapseNote, CollapseNote_Execute, CollapseNote_Enabled));
        }
        #endregion

        public override ViewPlayType GetViewType()
        {
            return mViewPlayType;
        }

        public void CreateCardView(NoteControlInfo info)
        {
            CreateBookView(ViewPlayType.Card, info);
        }

        public void CreateInsideView(NoteControlInfo info)
        {
            CreateBookView(ViewPlayType.Inside, info);
        }

        private void CreateBookView(ViewPlayType viewType, NoteControlInfo info)
        {
        }
        public void CreatePopButton(NoteControlInfo info, StyleCollection styles)
        {
            mViewPlayType = ViewPlayType.Pop;
            // Stored before loading because the title callback later writes the new title and file
            // path into this info.
            ctrlInfo = info;
            InitNoteCtrl(info);
            GroupUIInfo groupInfo = this.GetControlInfo();
            PopButton popCtrl = new PopButton(groupInfo, styles);
            popCtrl.Click += new RoutedEventHandler(ShowBtn_Click);
            Content = popCtrl;
        }

        private void InitNoteCtrl(NoteControlInfo info)
        {
            // Scales the 240 by 200 panel down by the page scale and keeps its ratio; at scale 2
            // it becomes 120 by 100.
            NoteControlWidth = 240 / GlobalVariables.Instance.PageScale;
            NoteControlHeight = 200 * NoteControlWidth / 240;
            FileName = info.GetMediaPath(info.Source);
            // A stored title wins; otherwise the file name without extension is used. Title is set
            // while isInit is still true, so no rename happens.
            if (!string.IsNullOrEmpty(info.GetNote().Title))
            {
                Title = info.GetNote().Title;
            }
            else
            {
                Title = Path.GetFileNameWithoutExtension(FileName);
            }
            // FileMode.Open throws when the note file does not exist.
            FileStream file = new FileStream(FileName, FileMode.Open);
            StreamReader sr = new StreamReader(file);
            // Non-empty text differs from the empty default, so SaveNoteContent runs once and only
            // clears isInit. Empty text raises no change, so the next line clears the flag
            // instead.
            NoteContent = sr.ReadToEnd();
            if (string.IsNullOrEmpty(NoteContent)) { isInit = false; }
            sr.Close();
            
        }

        //实现关闭Note功能
        private void CollapseNote_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                this.IsSelected = false;
            }
        }

        private void CollapseNote_Enabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SetNoteMargin()
        {
            ContentControl noteCtrl = (ContentControl)this.Template.FindName("NoteControl", this);
            Grid panel = (Grid)noteCtrl.Template.FindName("NoteControlPanel", noteCtrl);
            // Without the panel a 240 by 240 size is assumed.
            double panelW = ((null == panel) ? 240 : panel.ActualWidth);
            double panelH = ((null == panel) ? 240 : panel.ActualHeight);
            //获取编辑器控件位置及大小
            ContentControl l_Parent = (ContentControl)noteCtrl.TemplatedParent;
            double parentSicW = l_Parent.ActualWidth;
            double parentSicH = l_Parent.ActualHeight;
            double parentSicLeft = Canvas.GetLeft(l_Parent);
            double parentSicTop = Canvas.GetTop(l_Parent);
            //获取页面大小
            Canvas Page = (Canvas)l_Parent.Parent;
            double PageW = Page.ActualWidth;
            double PageH = Page.ActualHeight;
            //计算Note的位置
            double noteLeft = parentSicW;
            double noteTop = 0;
            if (parentSicLeft + parentSicW + panelW > PageW)
            {
                noteLeft = -panelW;
            }
            if (parentSicTop + panelH > PageH)
            {
                noteTop = parentSicH - panelH;
            }
            noteCtrl.Margin = new Thickness(noteLeft, noteTop, 0, 0);
        }
        //让Note显示不影响其他Control事件的触发
        private void panel_MouseMove(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void NoteControlContainer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every left-button release repositions the panel from the current sizes; in edit mode
            // the note is also hidden.
            SetNoteMargin();
            if (this.IsEditing)
            {
                IsNoteVisibile = false;
            }
        }
        /// <summary>
        /// 实现打开Note功能
        /// </summary>
        private void ShowBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clicks toggle visibility only outside edit mode.
            if (!this.IsEditing)
            {
                if (!IsNoteVisibile)
                {
                    IsNoteVisibile = true;
                }
                else
                {
                    IsNoteVisibile = false;
                }
            } 
        }

        /// <summary>
        /// 保存Note标题
        /// </summary>
        public static void SaveNoteTitle(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NoteControlContainer note = d as NoteControlContainer;
            if (!note.isInit)
            {
                // Characters not allowed in Windows file names are removed before the title is
                // used as widget text and as the new file name.
                string title = Regex.Replace(note.Title, @"[\\/:\*?<>|""]", "");//出去特殊符号
                (note.ctrlInfo.GetNote() as BasicUIInfo).Title = title;
                note.TB_WidgetName.Text = title;
                string fileName = string.Format("{0}{1}", title, Path.GetExtension(note.FileName));
                string newPath = Path.Combine(Path.GetDirectoryName(note.FileName), fileName);
                int index = 0;
                // If the name is taken, a counter suffix is added, e.g. Notes.txt, then
                // Notes_1.txt, Notes_2.txt, until a free path is found.
                while (File.Exists(newPath))
                {
                    fileName = string.Format("{0}_{1}{2}", title, ++index, Path.GetExtension(note.FileName));
                    newPath = Path.Combine(Path.GetDirectoryName(note.FileName), fileName);
                }
                // After the move, both FileName and the info's Source point to the new name, with
                // Source relative to the media folder.
                File.Move(note.FileName, newPath);
                note.FileName = newPath;
                (note.ctrlInfo.GetNote() as MediaFileInfo).Source = string.Format("..//media//{0}", fileName);
            }

        }
        /// <summary>
        /// 保存Note内容
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void SaveNoteContent(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NoteControlContainer note = d as NoteControlContainer;
            if (note.isInit)
            {
                note.isInit = false;
            }
            else
            {
                // FileMode.Create truncates or creates the file, and the text is written as UTF-8
                // without a byte order mark.
                FileStream file = new FileStream(note.FileName, FileMode.Create);
                UTF8Encoding utf = new UTF8Encoding(false);
                StreamWriter sw = new StreamWriter(file, utf);
                sw.Write(note.NoteContent);
                sw.Close();
            }
            
        }
    }

}
