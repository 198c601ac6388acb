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
            return GroupUIType.GEOPAD;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            GeoPadControlInfo videoInfo = info as GeoPadControlInfo;
            GeoPadControlContainer container = new GeoPadControlContainer(mCreator.clone());
            
            // Always INSIDE_CREATOR, whatever IsPopControl says.
            container.CreatorType = ViewCreatorType.INSIDE_CREATOR;
            // Mini icon mode shows the media background icon on the pop button; otherwise the
            // common icon is used.
            ViewIconType iconType = videoInfo.IsMiniIconType ? ViewIconType.MEDIABG_ICON : ViewIconType.COMMON_ICON;

            container.CreatePopButton(videoInfo, styles, iconType);

            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }
    }
}
