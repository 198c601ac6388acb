/*
 * Contracts for a selection flag, and for UI info with a bound, an edit flag and cloning.
 */
namespace ComponentInterface
{
    using System.Windows;

    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }

    public interface IUIInfo
    {
        Rect Bound { get; set; }
        bool CanEdit { get; set; }
        IUIInfo Clone();
    }
}
