/*
 * Builds note controls and moves them between a loader's inside list and its card list. An inside
 * view is a pop-button container registered as an inside control. Turning it into a card either
 * reuses it or wraps it in a new pop container, and reloading moves it back. Each container gets
 * its own clone of the factory's creator.
 */
using VideoControl;
using ComponentInterface;
using ComponentBase;
using ComponentFactory;

namespace ComponentFactory.Control
{
    public class NoteFactory : ControlFactory
    {
        public NoteFactory()
        { }

        //获取本工厂支持的控件类型
        public override GroupUIType GetControlType()
        {
            return GroupUIType.Note;
        }

        /// <summary>
        /// Any exception from the base call makes this return null before either loader list is
        /// touched.
        /// </summary>
        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            try
            {
                base.CreateCardView(info, ctrl);
            }
            catch
            {
                return null;
            }
            NoteControlInfo noteInfo = info as NoteControlInfo;
            NoteControlContainer container = null;

            NoteControlContainer tagetCtr = ctrl as NoteControlContainer;
            // A new pop card is made only for a pop control playing as Pop; in every other
            // case the passed control is used as the card.
            if (info.IsPopControl && ctrl.GetViewType() == ViewPlayType.Pop)
            {
                // The pop card is built on the original control's loader and keeps the original as
                // its Target.
                container = new NoteControlContainer(mCreator.clone(), ctrl.GetLoader(info));
                container.CreatorType = ViewCreatorType.Pop;
                container.Target = tagetCtr;
                container.CreateCardView(noteInfo);
            }
            else
            {
                container = tagetCtr;
            }

            // The original leaves its loader's inside list before the card is added. In the
            // non-pop case the same control moves from one list to the other.
            if (null != tagetCtr)
            {
                tagetCtr.GetLoader(info).RemoveInsideCtrl(tagetCtr);
            }
            container.GetLoader(info).AddCardCtrl(info, container);
            return container;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            NoteControlInfo noteInfo = info as NoteControlInfo;
            NoteControlContainer container = new NoteControlContainer(mCreator.clone());
            // CreatorType follows IsPopControl, but the pop button below is built in both cases.
            container.CreatorType = info.IsPopControl ? ViewCreatorType.Pop : ViewCreatorType.Normal;

            container.CreatePopButton(noteInfo, styles);

            container.GetLoader(info).LoadInsideCtrl(info, container);
            return container;
        }

        public override void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            base.ReloadInsideView(info, ctrl);
            NoteControlContainer btnCtrl = ctrl as NoteControlContainer;
            if (null == btnCtrl) return;

            // Undoes the card move: the control leaves the card list first, then rejoins the
            // inside list.
            btnCtrl.GetLoader(info).RemoveCardCtrl(btnCtrl);
            btnCtrl.GetLoader(info).AddInsideCtrl(info, btnCtrl);

        }

        public override IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            // Builds a card straight from the given loader and creator type, with no loader add or
            // remove calls here.
            NoteControlContainer container = new NoteControlContainer(mCreator.clone(), loader);
            container.CreatorType = vt;
            container.CreateCardView(info as NoteControlInfo);


            return container;
        }
    }
}
