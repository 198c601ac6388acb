/*
 * Contract for a container that can show or hide its right-click menu.
 */
namespace WhiteboardModel
{
    public interface IPopMenuContainer
    {
        /// <summary>
        /// 设置右键菜单可见性
        /// </summary>
        void SetMenuVisible(bool isVisible);
    }
}
