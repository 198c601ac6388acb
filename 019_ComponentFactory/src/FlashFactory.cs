/*
 * Builds Flash controls and moves them between a loader's inside list and its card list. An inside
 * view is a pop button or a full view, depending on IsPopControl. Turning it into a card either
 * reuses the control or wraps it in a new pop container, and reloading puts it back among the
 * inside controls.
 */
using VideoControl;
using ComponentInterface;
using ComponentBase;

namespace ComponentFactory
{
    public class FlashFactory : ControlFactory
    {
        public FlashFactory()
        { }

        //获取本工厂支持的控件类型
        public override GroupUIType GetControlType()
        {
            return GroupUIType.Flash;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            // If the base call throws, this returns null and neither loader list changes.
            try
            {
                base.CreateCardView(info, ctrl);
            }
            catch
            {
                return null;
            }
            FlashControlInfo mediaInfo = info as FlashControlInfo;
            FlashControlContainer container = null;

            FlashControlContainer tagetCtr = ctrl as FlashControlContainer;
            // A new pop card is built only for a pop control playing as Pop; otherwise the
            // passed control itself is used as the card.
            if (info.IsPopControl && ctrl.GetViewType() == ViewPlayType.Pop)
            {
                // The pop card is built on the original control's loader and keeps the original as
                // its Target.
                container = new FlashControlContainer(mCreator.clone(), ctrl.GetLoader(info));
                container.CreatorType = ViewCreatorType.Pop;
                container.Target = tagetCtr;
                container.CreateCardView(mediaInfo);
            }
            else
            {
                container = tagetCtr;
            }

            // Removing the original before adding the card means that, in the non-pop case, the
            // control moves from the inside list to the card list rather than sitting in both.
            if (null != tagetCtr)
            {
                tagetCtr.GetLoader(info).RemoveInsideCtrl(tagetCtr);
            }
            container.GetLoader(info).AddCardCtrl(info, container);
            return container;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            FlashControlInfo mediaInfo = info as FlashControlInfo;
            FlashControlContainer container = new FlashControlContainer(mCreator.clone());
            // A pop control becomes a button with the Mini or Normal icon, chosen by
            // IsMiniIconType. Otherwise the full inside view is built at once.
            container.CreatorType = mediaInfo.IsPopControl ? ViewCreatorType.Pop : ViewCreatorType.Normal;
            ViewIconType iconType = mediaInfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            if (mediaInfo.IsPopControl)
            {
                container.CreatePopButton(mediaInfo, styles, iconType);
            }
            else
            {
                container.CreateInsideView(mediaInfo);
            }

            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            FlashControlContainer btnCtrl = ctrl as FlashControlContainer;
            if (null == btnCtrl) return;

            // Reverses the card move, in this order: leave the card list, then rejoin the inside
            // list.
            btnCtrl.GetLoader(info).RemoveCardCtrl(btnCtrl);
            btnCtrl.GetLoader(info).AddInsideCtrl(info, btnCtrl);

        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            // Builds a card directly from the given loader and creator type; no loader list calls
            // are made here.
            FlashControlContainer container = new FlashControlContainer(mCreator.clone(), loader);
            container.CreatorType = vt;
            container.CreateCardView(info as FlashControlInfo);


            return container;
        }
    }
}
