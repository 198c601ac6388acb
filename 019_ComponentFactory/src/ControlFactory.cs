namespace ComponentFactory
{
    using ComponentBase;
    using ComponentInterface;
    using System;

    /// <summary>
    /// Base factory. Its Create methods only validate and re-initialise the creator, then return
    /// null; subclasses build the actual controls.
    /// </summary>
    public class ControlFactory : IControlFactory
    {
        protected ControlCreator mCreator;

        public ControlFactory()
        {
            this.mCreator = new ControlCreator(this);
        }

        public void InitCreator(GroupUIInfo info, IBookPageGenerator generator)
        {
            this.mCreator.InitCreator(info, generator);
        }

        public virtual GroupUIType GetControlType()
        {
            return GroupUIType.Unknown;
        }

        public IControlCreator GetCreator()
        {
            return this.mCreator;
        }

        /// <summary>
        /// Does nothing if info is null or ctrl is not a BaseControl. A pop card's Target is the
        /// pop button that the factories' CreateCardView took off the page; it is put back as
        /// CreateInsideView placed it.
        /// </summary>
        public virtual void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl)
        {
            BaseControl control = ctrl as BaseControl;
            if ((info == null) || (control == null))
            {
                return;
            }
            if (info.IsPopControl)
            {
                control.GetLoader(info).LoadInsideCtrl(info, control.Target);
            }
            this.InitCreator(info, this.mCreator.GetPageGenerator());
        }

        /// <summary>
        /// Null info returns null without throwing, and a null trigger throws. An Evaluate control
        /// paired with non-Evaluate info returns null before the creator is re-initialised.
        /// </summary>
        public virtual IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl)
        {
            BaseControl control = ctrl as BaseControl;
            if (info == null)
            {
                return null;
            }
            if (ctrl == null)
            {
                throw new Exception("必须给出触发对象!");
            }
            if (control != null)
            {
                if ((info.GetUIType() != GroupUIType.Evaluate) && (control.GetControlType() == GroupUIType.Evaluate))
                {
                    return null;
                }
            }
            else if (((ctrl != null) && !ctrl.CardInBook) && BookPageGenerator.IsMaxWindow())
            {
                throw new Exception("对象已经打最大化!");
            }
            // Every path that gets this far returns null, so callers use this method only for its
            // checks and side effects.
            this.InitCreator(info, this.mCreator.GetPageGenerator());
            return null;
        }

        /// <summary>
        /// The base version only re-initialises the creator with the current page generator.
        /// </summary>
        public virtual IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles)
        {
            this.InitCreator(info, this.mCreator.GetPageGenerator());
            return null;
        }

        public virtual IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt)
        {
            this.InitCreator(info, this.mCreator.GetPageGenerator());
            return null;
        }
    }
}
