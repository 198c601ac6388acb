/*
 * Adds, loads and removes a page's inside and card controls; group info goes with each load or
 * add.
 */
namespace ComponentInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public interface IBookPageLoader 
    {
        void LoadInsideCtrl(GroupUIInfo group, IBaseControl bs);
        void AddInsideCtrl(GroupUIInfo group, IBaseControl bs);
        void RemoveInsideCtrl(IBaseControl bs);

        void AddCardCtrl(GroupUIInfo group, IBaseControl bs);
        void RemoveCardCtrl(IBaseControl ctrl);
    }
}
