/*
 * Hosts a GeoPad file on a book page as a pop-up button that opens the file in an external
 * program. ViewType and IconType mirror the Flash container, but every view change rebuilds the
 * same PopButton, and the play-type command only sets Pop. Clicking the button or running Preview
 * resolves the file through GetMediaPath and starts it with the shell's registered handler. If
 * starting throws, the Windows "Open With" dialog is shown instead. Icon changes are written back
 * to the "tiny" style entry and the button is rebuilt.
 */
using System;
using System.Linq;
using Model;
using ComponentInterface;
using ComponentBase;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace VideoControl
{
    public class GeoPadControlContainer : BaseControl
    {
        /// <summary>
        /// Callbacks run only on a real change, so InitViewType assigning Pop, which equals the
        /// default, does not call SetViewMode by itself.
        /// </summary>
        static DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(ViewPlayType), typeof(GeoPadControlContainer), new UIPropertyMetadata(ViewPlayType.Pop, new PropertyChangedCallback(ViewTypePropertyChanged)));
        static DependencyProperty IconTypeProperty = DependencyProperty.Register("IconType", typeof(ViewIconType), typeof(GeoPadControlContainer), new UIPropertyMetadata(ViewIconType.Normal, new PropertyChangedCallback(IconTypePropertyChanged)));

        public GeoPadControlContainer(IControlCreator creator) : base(creator)
        {
        }
        public GeoPadControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
        }
        /// <summary>
        /// Every container returns the same shared SelectionService instance.
        /// </summary>
        public SelectionService Selection
        {
            get
            {
                return SelectionService.Instance;
            }
        }

        protected override void Init()
        {
            base.Init();
            if (TB_WidgetName != null)
            {
                this.TB_WidgetName.Text = GetWidgetName(GetControlInfo(), this as BaseControl);
            }
            // Same order as the Flash container, though SetIconMode here rebuilds the button
            // whatever the view type.
            InitViewType();
            InitIconType();
        }

        /// <summary>
        /// 按钮方式
        /// </summary>
        public void CreatePopButton(GeoPadControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            // The button is built from GetControlInfo() and the given styles and icon type.
            GroupUIInfo ctrlInfo = GetControlInfo();
            PopButton btn = new PopButton(ctrlInfo, styles, iconType);
            btn.Click += new RoutedEventHandler(geopadBtn_Click);
            this.Content = btn;
        }

        void geopadBtn_Click(object sender, RoutedEventArgs e)
        {
            GeoPadControlInfo info = GetControlInfo() as GeoPadControlInfo;
            string filePath = info.GetMediaPath(info.Source);
            try
            {
                // A missing file does nothing; an existing one starts with shell execution (the
                // .NET Framework default), with the working directory set to the file's folder.
                if (File.Exists(filePath))
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(filePath);
                    startInfo.WorkingDirectory = Path.GetDirectoryName(filePath);
                    process.StartInfo = startInfo;
                    process.Start();
                }
            }
            catch (Exception)
            {
                // Any exception from starting, such as a file type with no associated program,
                // falls back to the "Open With" dialog.
                OpenAs(filePath);
            }
        }

        private void OpenAs(string filePath)
        {
            System.Diagnostics.Process prc = new System.Diagnostics.Process();
            prc.StartInfo.FileName = "rundll32.exe";
            // rundll32 calls shell32's OpenAs_RunDLL with the path, which shows the Windows "Open
            // With" dialog for that file.
            prc.StartInfo.Arguments = string.Format("shell32,OpenAs_RunDLL {0}", filePath);
            prc.EnableRaisingEvents = false;
            prc.Start();
        }

        /// <summary>
        /// 全局地图默认形式
        /// </summary>
        private void InitViewType()
        {
            // Pop is the only form this container offers.
            this.ViewType = ViewPlayType.Pop;
        }
        /// <summary>
        /// 当前显示形式
        /// </summary>
        public ViewPlayType ViewType
        {
            get { return (ViewPlayType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }
        private static void ViewTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GeoPadControlContainer fcc = (GeoPadControlContainer)sender;
            ViewPlayType action = (ViewPlayType)e.NewValue;
            fcc.SetViewMode(action);
        }
        private void SetViewMode(ViewPlayType viewType)
        {
            GeoPadControlInfo ctrlInfo = GetControlInfo() as GeoPadControlInfo;
            // The icon form comes from the info's IsMiniIconType rather than from the IconType
            // property.
            ViewIconType ico = ctrlInfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            CreatePopButton(ctrlInfo, ctrlInfo.StylesCollection, ico);
        }
        protected override void ChangePlayType_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Pop is the only mode, so the toggle command keeps Pop; no change means no callback.
            this.ViewType = ViewPlayType.Pop;
        }

        /// <summary>
        /// 图标形式
        /// </summary>
        private void InitIconType()
        {
            ViewIconType iconType = ViewIconType.Normal;
            GeoPadControlInfo ctrlInfo = GetControlInfo() as GeoPadControlInfo;
            // Same rule as the Flash container: Mini only for an exact "true" value under "tiny".
            if (ctrlInfo != null && ctrlInfo.StylesCollection.ContainsKey("tiny"))
            {
                iconType = (ctrlInfo.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal);
            }
            this.IconType = iconType;
        }
        /// <summary>
        /// 当前图标形式
        /// </summary>
        public ViewIconType IconType
        {
            get { return (ViewIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }
        private static void IconTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GeoPadControlContainer fcc = (GeoPadControlContainer)sender;
            ViewIconType action = (ViewIconType)e.NewValue;
            fcc.SetIconMode(action);
        }
        private void SetIconMode(ViewIconType iconType)
        {
            GeoPadControlInfo ctrlInfo = GetControlInfo() as GeoPadControlInfo;
            // Stores the choice under "tiny", adding the key if needed, so it survives the next
            // InitIconType.
            if (iconType == ViewIconType.Mini)
            {
                if (ctrlInfo.StylesCollection.ContainsKey("tiny"))
                {
                    ctrlInfo.StylesCollection["tiny"] = "true";
                }
                else
                {
                    ctrlInfo.StylesCollection.Add("tiny", "true");
                }
            }
            else
            {
                if (ctrlInfo.StylesCollection.ContainsKey("tiny"))
                {
                    ctrlInfo.StylesCollection["tiny"] = "false";
                }
                else
                {
                    ctrlInfo.StylesCollection.Add("tiny", "false");
                }
            }
            // The button is rebuilt unconditionally, since this container is always in pop mode.
            this.CreatePopButton(ctrlInfo, ctrlInfo.StylesCollection, this.IconType);
        }
        protected override void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.IconType == ViewIconType.Normal)
            {
                this.IconType = ViewIconType.Mini;
            }
            else
            {
                this.IconType = ViewIconType.Normal;
            }
        }
        protected override void Preview_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            GeoPadControlInfo info = GetControlInfo() as GeoPadControlInfo;
            string filePath = info.GetMediaPath(info.Source);
            try
            {
                if (File.Exists(filePath))
                {
                    // Unlike the click handler, starts the path directly without setting a working
                    // directory.
                    System.Diagnostics.Process.Start(filePath);
                }
            }
            catch (Exception)
            {
                OpenAs(filePath);
            }
        }
    }
}
