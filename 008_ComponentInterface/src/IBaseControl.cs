/*
 * Contract of a control on a page: it observes a subject, can be selected, reports its group type,
 * info and view type, and runs events through an action factory.
 */
namespace ComponentInterface
{
    using System;

    using System.Windows;
    using System.Windows.Controls;

    public interface IBaseControl : IObserver,ISelectable
    {
        GroupUIType GetControlType();

        GroupUIInfo GetControlInfo();

        IBookPageLoader GetLoader(GroupUIInfo info);

        IBaseControl Target { get; set; }

        ViewCreatorType CreatorType { get; set; }

        ViewPlayType GetViewType();

        bool IsEditing { get; set; }

        bool CardInBook { get; }

        object GetParam(int param);

		void SetParam(int param, object value);

        void Execute(IActionFactory factory, EventInfo evt);

        /// <summary>
        /// The action style is passed by reference, so the callee can replace it.
        /// </summary>
        IBaseControl OnFullScreen(ref IBaseActionStyle action);
    }
}
