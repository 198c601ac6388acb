/*
 * Builds video controls for a page and moves them between the loader's inside and card
 * collections. A pop video gets an inline pop button from CreateInsideView and a separate card
 * from CreateCardView that targets that button. A non-pop video is shown inline, and the same
 * container is reused as its card. ReloadInsideView moves a container back to the inside list.
 */
using System;
using ComponentInterface;
using VideoControl;

namespace ComponentFactory
{
    public class VideoFactory : ControlFactory
    {
        public VideoFactory()
        {
        }

        public override GroupUIType GetControlType()
        {
            return GroupUIType.Video;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            try
            {
                // A failing base setup gives null and leaves the loader unchanged.
                base.CreateCardView(info, ctrl);
            }
            catch (Exception e)
            {
                return null;
            }
            VideoControlInfo ctrlinfo = info as VideoControlInfo;
            MediaControlContainer card = null;
            MediaControlContainer iscard = ctrl as MediaControlContainer;
            // Pop view: a new container on the same loader targets the button. Otherwise the given
            // control becomes the card.
            if (info.IsPopControl && ctrl.GetViewType() == ViewPlayType.Pop)
            {
                card = new MediaControlContainer(mCreator.clone(), ctrl.GetLoader(info));
                card.CreatorType = ViewCreatorType.Pop;
                card.Target = iscard;
                card.CreateCardView(ctrlinfo);
            }
            else
            {
                card = iscard;
            }
            // Removing the inside control first keeps one control from being listed as both inside
            // and card.
            if (iscard != null)
            {
                iscard.GetLoader(info).RemoveInsideCtrl(iscard);
            }
            card.GetLoader(info).AddCardCtrl(info, card);
            return card;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            VideoControlInfo ctrlinfo = info as VideoControlInfo;
            MediaControlContainer ctrl = new MediaControlContainer(mCreator.clone());
            // The creator type follows the pop flag. Pop controls show only a button, sized by the
            // mini icon flag, while others get their full inline view.
            ctrl.CreatorType = info.IsPopControl ? ViewCreatorType.Pop : ViewCreatorType.Normal;
            ViewIconType iconType = ctrlinfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            if (ctrlinfo.IsPopControl)
            {
                ctrl.CreatePopButton(ctrlinfo, styles, iconType);
            }
            else
            {
                ctrl.CreateInsideView(ctrlinfo);
            }
            ctrl.GetLoader(info).LoadInsideCtrl(info, ctrl);
            return ctrl;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            MediaControlContainer container = ctrl as MediaControlContainer;
            if (container == null)
            {
                return;
            }
            container.GetLoader(info).RemoveCardCtrl(container);
            container.GetLoader(info).AddInsideCtrl(info, container);
        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            // The container is bound to the given loader but not added to it, and vt sets its
            // creator type.
            MediaControlContainer ctrl = new MediaControlContainer(this.mCreator.clone(), loader);
            ctrl.CreatorType = vt;
            ctrl.CreateCardView(info as VideoControlInfo);

            return ctrl;
        }
    }
}
