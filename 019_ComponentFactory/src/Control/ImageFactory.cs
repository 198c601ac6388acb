/*
 * Builds image containers and moves them between a page's inside controls and its card controls.
 * CreateInsideView places a pop button or an inline view on the page, CreateCardView turns it into
 * a card, and ReloadInsideView moves it back, each step going through the loader that GetLoader
 * returns for the info. Each new container is built with the result of mCreator.clone().
 */
namespace ComponentFactory.Control
{
    using ComponentInterface;
    using VideoControl;

    public class ImageFactory : ControlFactory
    {
        public override GroupUIType GetControlType()
        {
            return GroupUIType.ImageCtrl;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            // The base method throws when ctrl is null, or when ctrl is not a BaseControl, is not
            // in the book and the window is maximised; any such throw makes this method return
            // null.
            try
            {
                base.CreateCardView(info, ctrl);
            }
            catch
            {
                return null;
            }
            ImageControlInfo info2 = info as ImageControlInfo;
            ImageControlContainer target = null;
            ImageControlContainer container3 = ctrl as ImageControlContainer;
            // A windowed pop button gets a new Pop card whose Target points back at the button's
            // container. Otherwise ctrl itself becomes the card, so it must then be an
            // ImageControlContainer.
            if (info.IsPopControl && (ctrl.GetViewType() == ViewPlayType.Pop))
            {
                target = new ImageControlContainer(this.mCreator.clone(), ctrl.GetLoader(info));
                target.CreatorType = ViewCreatorType.Pop;
                target.Target = container3;
                target.CreateCardView(info2);
            }
            else
            {
                target = container3;
            }
            // In both branches the original container leaves the inside list before the card is
            // added, so it is never listed as both.
            if (container3 != null)
            {
                container3.GetLoader(info).RemoveInsideCtrl(container3);
            }
            target.GetLoader(info).AddCardCtrl(info, target);
            return target;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            ImageControlInfo info2 = info as ImageControlInfo;
            ImageControlContainer container = new ImageControlContainer(this.mCreator.clone());
            // Pop controls are created as Pop, and inline controls as Normal.
            container.CreatorType = info.IsPopControl ? ViewCreatorType.Pop : ViewCreatorType.Normal;
            ViewIconType bigIcon = info2.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            if (info2.IsPopControl)
            {
                container.CreatePopButton(info2, styles, bigIcon);
            }
            else
            {
                container.CreateInsideView(info2);
            }
            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            ImageControlContainer container = ctrl as ImageControlContainer;
            if (container != null)
            {
                // Undoes CreateCardView: the container leaves the card list and rejoins the inside
                // list, after the base method has already reloaded a pop card's Target.
                container.GetLoader(info).RemoveCardCtrl(container);
                container.GetLoader(info).AddInsideCtrl(info, container);
            }
        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            // Builds a card directly on the given loader without calling the base method or adding
            // the card to the loader's card list.
            ImageControlContainer container = new ImageControlContainer(this.mCreator.clone(), loader);
            container.CreatorType = vt;
            container.CreateCardView(info as ImageControlInfo);
            return container;
        }
    }
}
