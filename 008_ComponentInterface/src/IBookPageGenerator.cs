/*
 * Builds and tracks controls on a book page. It registers and adds inside controls, adds card
 * controls per group, creates pop-up or inside views, and notifies observers through its subject.
 */
namespace ComponentInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public interface IBookPageGenerator 
    {
        void RegisterInsideControl(IBaseControl bs);
        void UnRegisterInsideControl(IBaseControl bs);

        void AddInsideCtrl(IBaseControl bs);
        void RemoveInsideCtrl(IBaseControl bs);
        void AddCardCtrl(GroupUIInfo group, IBaseControl ctrl);
        void RemoveCardCtrl(IBaseControl ctrl);

        IBaseControl CreatePopView(GroupUIInfo group, ref IBaseActionStyle action);
        IBaseControl CreateInsideView(GroupUIInfo group, StyleCollection styles);

        void NotifyObserver();

        ISubject GetSubject();
    }
}
