/*
 * Supplies the third-party process control for a page. CreateInsideView builds a Process3rdControl
 * with a clone of the factory's mCreator and gives it a pop button, which is mini or normal
 * according to the info's IsMiniIconType flag. The control's own loader then fills it. Card views
 * and CreateInstance return null, and ReloadInsideView does nothing.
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
    public class Process3rdFactory : ControlFactory
    {
        public Process3rdFactory()
        {
        }
        public override GroupUIType GetControlType()
        {
            return GroupUIType.Proc3rd;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            return null;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            // The info is cast with as and then used directly, so it must be a Process3rdInfo.
            Process3rdInfo vInfo = info as Process3rdInfo;
            Process3rdControl container = new Process3rdControl(mCreator.clone());
            container.CreatorType = ViewCreatorType.Normal;
            ViewIconType viewIconType = vInfo.IsMiniIconType ? ViewIconType.Mini : ViewIconType.Normal;
            container.CreatePopButton(vInfo, styles,viewIconType);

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
