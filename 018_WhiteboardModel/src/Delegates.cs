/*
 * Declares shared whiteboard types: a parameterless pen-change callback, a struct holding stroke
 * colour, fill colour and stroke thickness, and a toolbar interface exposing a notification event
 * and method.
 */
using System;
using System.Windows.Media;

namespace WhiteboardModel
{
    public delegate void PenPropertyChanged();

    public struct VectorGraphData
    {
        public Color StrokeColor;
        public Color FillColor;
        public int StrokeThickness;
    }

    public interface IToolBar
    {
        event Model.MessageNotifyHandler ToolBarNotify;
        object DoToolBarNotify(object sender, string key, Object value);
    }
}
