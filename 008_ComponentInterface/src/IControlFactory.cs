/*
 * Creates controls of the group type it reports: card views, inside views with styles, or
 * instances for a loader and creator type. InitCreator takes the info and a page generator.
 */
namespace ComponentInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public interface IControlFactory 
    {
        GroupUIType GetControlType();

        void InitCreator(GroupUIInfo info, IBookPageGenerator generator);
        void ReloadInsideView(GroupUIInfo info, IBaseControl ctrl);

        IBaseControl CreateCardView(GroupUIInfo info, IBaseControl ctrl);
        IBaseControl CreateInsideView(GroupUIInfo info, StyleCollection styles);
        IBaseControl CreateInstance(IBookPageLoader loader, GroupUIInfo info, ViewCreatorType vt);
    }
}
