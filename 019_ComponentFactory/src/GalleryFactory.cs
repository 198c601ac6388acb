/*
 * Builds gallery controls and moves them between a loader's inside list and its card list. An
 * inside view is either a pop button or a full gallery view. Turning it into a card reuses the
 * control or wraps it in a new pop container. Reloading returns the control to the inside list.
 */
using ComponentInterface;
using ComponentBase;
using MediaPortControl;

namespace ComponentFactory
{
    public class GalleryFactory : ControlFactory
    {
        public override GroupUIType GetControlType()
        {
            return GroupUIType.Gallery;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            // An exception from the base call makes this return null before any loader list is
            // changed.
            try
            {
                base.CreateCardView(info, ctrl);
            }
            catch
            {
                return null;
            }
            GalleryControlInfo popInfo = info as GalleryControlInfo;
            GalleryControlContainer container = null;

            GalleryControlContainer tagetCtr = ctrl as GalleryControlContainer;
            // A new pop card is built only when the info is a pop control and the control is
            // playing as Pop; otherwise the passed control is reused.
            if (info.IsPopControl && ctrl.GetViewType() == ViewPlayType.Pop)
            {
                // The pop card uses the original control's loader. Its Target is the passed
                // control itself, not the cast container.
                container = new GalleryControlContainer(mCreator.clone(), ctrl.GetLoader(info));
                container.CreatorType = ViewCreatorType.Pop;
                container.Target = ctrl;
                container.CreateCardView(popInfo);
            }
            else
            {
                container = tagetCtr;
            }

            // The original leaves the inside list before the card is added. In the non-pop case
            // that same control becomes the card.
            if (null != tagetCtr)
            {
                tagetCtr.GetLoader(info).RemoveInsideCtrl(tagetCtr);
            }
            container.GetLoader(info).AddCardCtrl(info, container);
            return container;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            GalleryControlInfo popInfo = info as GalleryControlInfo;
            GalleryControlContainer container = new GalleryControlContainer(mCreator.clone());
            container.CreatorType = info.IsPopControl ? ViewCreatorType.Pop : ViewCreatorType.Normal;
            // Pop controls get a button with the Mini or Normal icon, chosen by IsMiniIconType.
            // Non-pop controls get the full inside view straight away.
            ViewIconType iconType = popInfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            if (popInfo.IsPopControl)
            {
                container.CreatePopButton(popInfo, styles, iconType);
            }
            else
            {
                container.CreateInsideView(popInfo);
            }

            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            GalleryControlContainer btnCtrl = ctrl as GalleryControlContainer;
            if (null == btnCtrl) return;

            // Moves the control back, card list first, then inside list.
            btnCtrl.GetLoader(info).RemoveCardCtrl(btnCtrl);
            btnCtrl.GetLoader(info).AddInsideCtrl(info, btnCtrl);

        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            // Builds a card from the given loader and creator type without calling the loader's
            // add or remove methods.
            GalleryControlContainer container = new GalleryControlContainer(mCreator.clone(), loader);
            container.CreatorType = vt;
            container.CreateCardView(info as GalleryControlInfo);


            return container;
        }

    }
}
