/*
 * Plain data holder: a visibility flag, a command parameter string and X, Y coordinates.
 */
namespace WhiteboardModel
{
    public class ParaExten
    {
        public bool IsVisible { get; set; }
        public string CommandPara { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
