/*
 * Builds fade curtain controls, which have only an inline view. CreateInsideView always creates a
 * container with the Normal creator type and loads it into the page loader. ReloadInsideView moves
 * a container from the card list back to the inside list.
 */
using ComponentInterface;
using VideoControl;

namespace ComponentFactory
{
    public class FadeCurtainFactory : ControlFactory
    {
        public FadeCurtainFactory()
        {
        }

        public override GroupUIType GetControlType()
        {
            return GroupUIType.FadeCurtain;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            FadeCurtainControlInfo ctrlinfo = info as FadeCurtainControlInfo;
            FadeCurtainControlContainer ctrl = new FadeCurtainControlContainer(mCreator.clone());
            ctrl.CreatorType = ViewCreatorType.Normal;
            ctrl.CreateInsideView(ctrlinfo, styles);
            ctrl.GetLoader(info).LoadInsideCtrl(info, ctrl);
            return ctrl;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            FadeCurtainControlContainer container = ctrl as FadeCurtainControlContainer;
            // A control of another type is left alone after the base reload.
            if (container == null)
            {
                return;
            }

            container.GetLoader(info).RemoveCardCtrl(container);
            container.GetLoader(info).AddInsideCtrl(info, container);
        }
    }
}
