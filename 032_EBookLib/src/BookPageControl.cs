using System.Windows;
using System.Windows.Controls;
using ComponentFactory;
using ComponentInterface;
using Model;

namespace EBookLib
{
    /// <summary>
    /// 书页: the canvas of one book page. It holds the page's hotspot shapes, toolbars and menus,
    /// and the views its widgets create, through a BookPageGenerator for the page.
    /// </summary>
    public class BookPageControl : Canvas, ILayoutControl
    {
        private BookPageGenerator mGenerator;

        /// <summary>
        /// 编辑模式: hotspots ignore the mouse while it is set.
        /// </summary>
        public static bool IsEditingMode { get; set; }

        /// <summary>
        /// 显示全部热区: every resting hotspot shows a dashed border while it is set.
        /// </summary>
        public static bool IsShowAllArea { get; set; }

        /// <summary>
        /// 热区音频: the audio id of a hotspot's shape.
        /// </summary>
        public static readonly DependencyProperty AudioProperty =
            DependencyProperty.RegisterAttached("Audio", typeof(string), typeof(BookPageControl), new PropertyMetadata(string.Empty));

        public static void SetAudio(UIElement element, string value)
        {
            element.SetValue(AudioProperty, value);
        }

        public BookPageControl(BookPageInfo pageInfo, ReadLanguage readLan)
        {
            this.PageInfo = pageInfo;
            this.ReadLan = readLan;
            mGenerator = new BookPageGenerator(this);
            mGenerator.SetPage(pageInfo);
            // The looks of the hotspot toolbars and menus placed on this page.
            this.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new System.Uri("pack://application:,,,/EBookLib;component/Themes/HotspotStyles.xaml") });
        }

        public BookPageInfo PageInfo { get; private set; }

        /// <summary>
        /// 朗读语言: Single when the page has one language, Multi when it also has a second one.
        /// </summary>
        public ReadLanguage ReadLan { get; private set; }

        /// <summary>
        /// 根据布局分组信息创建弹出视图
        /// </summary>
        public IBaseControl CreatePopView(GroupUIInfo info, ref IBaseActionStyle action)
        {
            return mGenerator.CreatePopView(info, ref action);
        }

        public void AddChild(IBaseControl ctrl)
        {
            this.Children.Add((UIElement)ctrl);
        }

        public void RemoveChild(IBaseControl ctrl)
        {
            this.Children.Remove((UIElement)ctrl);
        }
    }
}
