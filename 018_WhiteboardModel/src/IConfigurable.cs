/*
 * Contract with one member, which loads the application version.
 */
namespace WhiteboardModel
{
    public interface IConfigurable
    {
        void LoadAppVersion();
    }
}
