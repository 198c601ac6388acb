/*
 * A container that child controls can be added to and removed from.
 */
namespace ComponentInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public interface ILayoutControl
    {
        void AddChild(IBaseControl ctrl);

        void RemoveChild(IBaseControl ctrl);
    }
}
