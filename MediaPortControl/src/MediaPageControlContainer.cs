using System.Windows;
using System.Windows.Controls;
using ComponentBase;
using ComponentInterface;

namespace MediaPortControl
{
    /// <summary>
    /// A media port: a pop button on the page whose card shows, one at a time, the page groups
    /// its controls name.
    /// </summary>
    public class MediaPageControlContainer : BaseControl
    {
        private static IActionFactory sActionFactory;
        private ViewPlayType mViewPlayType;

        public MediaPageControlContainer(IControlCreator creator)
            : base(creator)
        {
        }

        public MediaPageControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
        }

        /// <summary>
        /// The page's factories, which build the groups the card shows.
        /// </summary>
        public static void SetBookPageFactory(IActionFactory factory)
        {
            sActionFactory = factory;
        }

        public override ViewPlayType GetViewType()
        {
            return mViewPlayType;
        }

        public void CreateInsideView(MediaPortInfo info)
        {
            mViewPlayType = ViewPlayType.Pop;
            PopButton button = new PopButton(info, info.StylesCollection, ViewIconType.Normal);
            button.Click += (s, e) =>
            {
                IBaseActionStyle action = null;
                OnFullScreen(ref action);
            };
            Content = button;
        }

        /// <summary>
        /// The card holds the port's controls as buttons beside a stage; a button shows the group
        /// it names on the stage, built by that group's factory.
        /// </summary>
        public void CreateCardView(MediaPortInfo info)
        {
            mViewPlayType = ViewPlayType.Card;
            StackPanel list = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            ContentControl stage = new ContentControl();
            foreach (ControlInfo control in info.GroupControls)
            {
                Button item = new Button { Content = control.Title, Margin = new Thickness(4) };
                item.Click += (s, e) => stage.Content = CreateGroupView(info.GetGroup(control.Id));
                list.Children.Add(item);
            }
            DockPanel.SetDock(list, Dock.Left);
            DockPanel panel = new DockPanel();
            panel.Children.Add(list);
            panel.Children.Add(stage);
            ComponentWrapper wrapper = new ComponentWrapper(new ContentControl { Content = panel });
            wrapper.CloseEventHandler += (s, e) => Closing();
            Content = wrapper;
        }

        private IBaseControl CreateGroupView(GroupUIInfo group)
        {
            IControlFactory factory = group == null ? null : sActionFactory.GetControlFactory(group);
            if (factory == null)
            {
                return null;
            }
            factory.InitCreator(group, ctrlCreator.GetPageGenerator());
            return factory.CreateInstance(GetLoader(group), group, ViewCreatorType.MediaPort);
        }
    }
}
