/*
 * Declares a parameterless void delegate type for eraser property change notifications.
 */
using System.Windows;

namespace WhiteboardModel
{
    public delegate void EraserPropertyChanged();    
}
