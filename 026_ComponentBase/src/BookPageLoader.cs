/*
 * Places a page's controls using their group's bound and registers them with the page generator
 * passed to the constructor. Removing an inside control records its rectangle within the mask, and
 * the next card control added takes that rectangle as its bound, so calling RemoveInsideCtrl
 * before AddCardCtrl makes a card take the removed control's place. Adding a card control sets the
 * panel from GlobalVariables.GetPanel() to MaskZIndex, and removing one sets it to MinZIndex,
 * except for InkPlayer controls.
 */
using System.Windows.Controls;
using System.Windows;

using ComponentInterface;

namespace ComponentBase
{
    public class BookPageLoader : IBookPageLoader
    {
        IBookPageGenerator pageGenerator;
        /// <summary>
        /// When true, LoadInsideCtrl only moves the control to the bound's corner instead of
        /// setting its full bound.
        /// </summary>
        bool mIsPop = false;
        /// <summary>
        /// Starts with zero size, so AddCardCtrl uses the group's bound until RemoveInsideCtrl has
        /// recorded a rectangle; nothing resets it afterwards.
        /// </summary>
        private Rect mLastRect = new Rect();

        public BookPageLoader(IBookPageGenerator generator, bool isPop)
        {
            pageGenerator = generator;
            mIsPop = isPop;
        }

        public void LoadInsideCtrl(GroupUIInfo group, IBaseControl bs)
        {
            bool isModel = false;
            if (group.GetUIType() == GroupUIType.ModelPicture)
            {
                isModel = true;
            }
            if (mIsPop == true)
            {
                PositionHelper.SetPosition(bs as FrameworkElement, group.Bound.X, group.Bound.Y);
            }
            else
            {
                PositionHelper.SetBound(bs as FrameworkElement, group.Bound, isModel);
            }

            pageGenerator.AddInsideCtrl(bs);
        }
        public void AddInsideCtrl(GroupUIInfo group, IBaseControl bs)
        {
            // FlashPlayer controls keep their own size and are only moved.
            if (bs.CreatorType == ViewCreatorType.FlashPlayer)
            {
                PositionHelper.SetPosition(bs as FrameworkElement, group.Bound.X, group.Bound.Y);
            }
            else
            {
                PositionHelper.SetBound(bs as FrameworkElement, group.Bound, false);
            }
            // Only Normal controls are added to the generator; others are positioned only.
            if (bs.CreatorType == ViewCreatorType.Normal)
            {
                pageGenerator.AddInsideCtrl(bs);
            }
        }

        public void RemoveInsideCtrl(IBaseControl bs)
        {
            // Recorded for every control, including FlashPlayer controls that stay registered with
            // the generator.
            mLastRect = PositionHelper.GetRectInMask(bs, bs.GetControlInfo());
            if (bs.CreatorType != ViewCreatorType.FlashPlayer)
            {
                pageGenerator.RemoveInsideCtrl(bs);
            }
        }

        public void AddCardCtrl(GroupUIInfo group, IBaseControl ctrl)
        {
            Rect tempRect;
            // A recorded rectangle with zero width or height counts as none, so the group's bound
            // is used instead.
            if (mLastRect.Width == 0 || mLastRect.Height == 0)
            {
                tempRect = group.Bound;
            }
            else
            {
                tempRect = mLastRect;
            }

			if (ctrl.CreatorType == ViewCreatorType.FlashPlayer)
			{
                // A FlashPlayer control is sized to the group's bound but placed at the chosen
                // rectangle's top-left corner.
                ctrl.SetParam(0, tempRect);
				PositionHelper.SetBound(ctrl as FrameworkElement, group.Bound, false);
				PositionHelper.SetPosition(ctrl as FrameworkElement, tempRect.X, tempRect.Y);
			}
			else
			{
                ctrl.SetParam(0, tempRect);
				PositionHelper.SetBound(ctrl as FrameworkElement, tempRect, false);
			}

            pageGenerator.AddCardCtrl(group, ctrl);

            if (ctrl.CreatorType != ViewCreatorType.InkPlayer)
            {
                Canvas.SetZIndex(GlobalVariables.GetPanel(), GlobalVariables.MaskZIndex);
            }
        }

        public void RemoveCardCtrl(IBaseControl ctrl)
        {
            pageGenerator.RemoveCardCtrl(ctrl);
            if (ctrl.CreatorType != ViewCreatorType.InkPlayer)
            {
                Canvas.SetZIndex(GlobalVariables.GetPanel(), GlobalVariables.MinZIndex);
            }
        }
    }

}
