/*
 * Gives the control factory for a group's info and the action style for an event.
 */
namespace ComponentInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public interface IActionFactory
    {
        IControlFactory GetControlFactory(GroupUIInfo info);

        IBaseActionStyle GetBaseAction(EventInfo evt);
    }
}
