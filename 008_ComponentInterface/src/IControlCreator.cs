/*
 * Gives a control's group info and its action factory, control factory and page generator, and
 * clones itself.
 */
namespace ComponentInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public interface IControlCreator
    {
        IControlCreator clone();

        GroupUIInfo GetControlInfo();
        IActionFactory GetActionFactory();
        IControlFactory GetControlFactory();
        IBookPageGenerator GetPageGenerator();
    }
}
