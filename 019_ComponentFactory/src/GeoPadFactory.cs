/*
 * Builds the inside view for GeoPad controls. It is always a pop button, with a Mini or Normal
 * icon chosen by IsMiniIconType. The button is registered with the loader as an inside control.
 */
using ComponentInterface;
using ComponentBase;
using VideoControl;

namespace ComponentFactory
{
    /// <summary>
    /// 几何
    /// </summary>
    public class GeoPadFactory : ControlFactory
    {
        public GeoPadFactory()
        { }

        public override GroupUIType GetControlType()
        {
            return GroupUIType.GeoPad;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            GeoPadControlInfo videoInfo = info as GeoPadControlInfo;
            GeoPadControlContainer container = new GeoPadControlContainer(mCreator.clone());
            
            // Always Normal, whatever IsPopControl says.
            container.CreatorType = ViewCreatorType.Normal;
            ViewIconType iconType = videoInfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;

            container.CreatePopButton(videoInfo, styles, iconType);

            // Registers the new button in the loader's inside list so that it can later be found
            // and moved.
            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }
    }
}
