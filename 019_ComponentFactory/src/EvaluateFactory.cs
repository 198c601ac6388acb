/*
 * Builds the evaluation card controls for a page and moves them between the loader's inside and
 * card collections. CreateInsideView places a pop button inline. CreateCardView either creates a
 * separate pop card bound to that button or reuses the given control as the card. ReloadInsideView
 * moves the container back to the inside list. Only pop controls get an inside view.
 */
using System;
using ComponentInterface;
using Model;

namespace ComponentFactory
{
    public class EvaluateFactory : ControlFactory
    {
        public EvaluateFactory()
        {
        }

        public override GroupUIType GetControlType()
        {
            return GroupUIType.Evaluate;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            try
            {
                // If the base setup throws, no card is created and null is returned.
                base.CreateCardView(info, ctrl);
            }
            catch (Exception e)
            {
                return null;
            }
            EvaluateControlInfo ctrlinfo = info as EvaluateControlInfo;
            AdvancedCardControlContainer card = null;
            AdvancedCardControlContainer iscard = ctrl as AdvancedCardControlContainer;
            // For a pop button, a new container is built on the same loader with the button as its
            // Target. Otherwise the given control itself becomes the card.
            if (info.IsPopControl && ctrl.GetViewType() == ViewPlayType.Pop)
            {
                card = new AdvancedCardControlContainer(mCreator.clone(), ctrl.GetLoader(info));
                card.CreatorType = ViewCreatorType.Pop;
                card.Target = iscard;
                bool is_create_evaluate_card = card.CreateCardView(ctrlinfo);
                if (is_create_evaluate_card == false)
                {
                    return null;
                }
            }
            else
            {
                card = iscard;
            }
            // The inside control is removed from the loader before the card is registered, so one
            // control is not listed in both collections.
            if (iscard != null)
            {
                iscard.GetLoader(info).RemoveInsideCtrl(iscard);
            }
            card.GetLoader(info).AddCardCtrl(info, card);
            return card;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            // Non-pop evaluation controls have no inline view, so null is returned.
            if (!info.IsPopControl)
            {
                return null;
            }
            EvaluateControlInfo ctrlinfo = info as EvaluateControlInfo;

            AdvancedCardControlContainer ctrl = new AdvancedCardControlContainer(mCreator.clone());
            ctrl.CreatorType = ViewCreatorType.Pop;
            ViewIconType iconType = ctrlinfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            ctrl.CreateInsideView(ctrlinfo, styles, iconType);
            ctrl.GetLoader(info).LoadInsideCtrl(info, ctrl);
            return ctrl;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            AdvancedCardControlContainer container = ctrl as AdvancedCardControlContainer;
            if (container == null)
            {
                return;
            }

            // Reverses CreateCardView: the container leaves the card list and returns to the
            // inside list.
            container.GetLoader(info).RemoveCardCtrl(container);
            container.GetLoader(info).AddInsideCtrl(info, container);
        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            // Unlike CreateCardView, the new container is not added to the loader here, and the
            // creator type comes from the caller.
            AdvancedCardControlContainer ctrl = new AdvancedCardControlContainer(mCreator.clone(), loader);
            ctrl.CreatorType = vt;
            ctrl.CreateCardView(info as EvaluateControlInfo);

            return ctrl;
        }
    }
}
