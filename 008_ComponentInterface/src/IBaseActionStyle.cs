/*
 * Action style: Execute runs it for a sender and an event, and clone takes begin and end handlers
 * and returns another style.
 */
namespace ComponentInterface
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public interface IBaseActionStyle 
    {
        string Style { get; }

        void Execute(Object sender, EventInfo evt);

		IBaseActionStyle clone(RoutedEventHandler begin, RoutedEventHandler end);
    }
}
