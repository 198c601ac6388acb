/*
 * Declares two ink-recognition callbacks, each passing selected strokes and a RoutedEventHandler.
 * The second adds a Thickness margin and an untyped extra-data object.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Model
{
    public delegate void InkRecogineHandler(Object sender, int lang, int manner, System.Windows.Ink.StrokeCollection selectPoints, RoutedEventHandler handler);

    public delegate void InkRecgineMarginHander(Object sender, int lang, int maner, System.Windows.Ink.StrokeCollection selectPoints, RoutedEventHandler handler, Thickness thickness, Object additionalData);
}
