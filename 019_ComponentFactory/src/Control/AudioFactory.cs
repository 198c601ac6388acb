/*
 * Supplies the audio control for a page. CreateInsideView builds an AudioControlContainer with a
 * clone of the factory's mCreator and gives it a pop button, which is mini or normal according to
 * the info's IsMiniIconType flag. The container's own loader then fills it. Card views and
 * CreateInstance return null, and ReloadInsideView does nothing.
 */
using ComponentInterface;
using ComponentBase;
using BaseMediaControl;
using VideoControl;
using Logger;
using Dictionary;
using Model;
using System.Windows;
using CommonUtils;
using System.Windows.Controls;
using MediaPortControl.UILibrary;
namespace ComponentFactory.Control
{
    public class AudioFactory : ControlFactory
    {
        public AudioFactory()
        {
        }
        public override GroupUIType GetControlType()
        {
            return GroupUIType.Audio;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            return null;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            // The info is cast with as and then used directly, so it must be an AudioControlInfo.
            AudioControlInfo vInfo = info as AudioControlInfo;
            AudioControlContainer container = new AudioControlContainer(mCreator.clone());
            container.CreatorType = ViewCreatorType.Normal;
            ViewIconType viewIconType = vInfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            container.CreatePopButton(vInfo, styles, viewIconType);

            // The loader is chosen by the container from the info, and it loads the inside content
            // into that same container.
            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            return null;
        }
    }
}
