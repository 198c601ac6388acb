/*
 * Builds media-port page controls and moves them between a loader's inside list and its card list.
 * The static constructor hands the action factory to MediaPageControlContainer before the first
 * instance is created.
 */
using ComponentInterface;
using VideoControl;
using MediaPortControl;
using ComponentBase;

namespace ComponentFactory
{
    public class MediaPortFactory : ControlFactory
    {
        /// <summary>
        /// Runs once, before the first instance or static member use, so the container type has its
        /// action factory before any container is built.
        /// </summary>
        static MediaPortFactory()
        {
            MediaPageControlContainer.SetBookPageFactory(BookPageFactory.GetActionFactory());
        }

       public MediaPortFactory()
       { }

        public override GroupUIType GetControlType()
        {
            return GroupUIType.MediaPort;
        }

        public override IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            // If the base call throws, this returns null and the loader lists stay as they were.
            try
            {
                base.CreateCardView(info, ctrl);
            }
            catch
            {
                return null;
            }
            MediaPortInfo mediaInfo = info as MediaPortInfo;
            MediaPageControlContainer container = null;

            MediaPageControlContainer tagetCtr = ctrl as MediaPageControlContainer;
            // A pop control gets a new Pop container whose Target is the page control;
            // otherwise the page control itself becomes the card.
            if(mediaInfo.IsPopControl)
            {
                container = new MediaPageControlContainer(mCreator.clone(), ctrl.GetLoader(info));
                container.CreatorType = ViewCreatorType.Pop;
                container.Target = tagetCtr;
                container.CreateCardView(mediaInfo);
            }
            else
            {
                container = tagetCtr;
            }
            // The original always leaves its loader's inside list before the card is added. In the
            // non-pop case the original is itself the card.
            tagetCtr.GetLoader(info).RemoveInsideCtrl(tagetCtr);
            container.GetLoader(info).AddCardCtrl(info, container);
            return container;
        }

        public override IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            MediaPortInfo mediaInfo = info as MediaPortInfo;
            MediaPageControlContainer container = new MediaPageControlContainer(mCreator.clone());
            container.CreatorType = mediaInfo.IsPopControl ? ViewCreatorType.Pop : ViewCreatorType.Normal;

            // Both branches call CreateInsideView, so pop and non-pop differ here only in
            // CreatorType.
            if (mediaInfo.IsPopControl)
            {
                container.CreateInsideView(mediaInfo);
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
            MediaPageControlContainer btnCtrl = ctrl as MediaPageControlContainer;
            if (null == btnCtrl) return;

            // Reverses the card move: the control leaves the card list, then rejoins the inside
            // list.
            btnCtrl.GetLoader(info).RemoveCardCtrl(btnCtrl);
            btnCtrl.GetLoader(info).AddInsideCtrl(info, btnCtrl);

        }

    }

}
