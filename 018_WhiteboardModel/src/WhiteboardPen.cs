/*
 * Describes a whiteboard pen's color, width, height, type and opacity. Each value lives in a WPF
 * dependency property, and each CLR setter also raises the argument-less PropertyChanged event.
 * Values written through SetValue or a binding skip these setters and raise no event. As a
 * DependencyObject, an instance can only be read or written on the thread that created it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;
using WhiteboardModel;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Model;

namespace WhiteboardModel
{
    public class WhiteboardPen : DependencyObject
    {
        public WhiteboardPen() { }
        /// <summary>
        /// Opacity arrives as a byte, defaults to 255 and is widened to int. No handler can be
        /// attached yet, so the events raised by these setters reach nobody.
        /// </summary>
        public WhiteboardPen(System.Windows.Media.Color color, double width, double height, WhiteboardPenType pentype = WhiteboardPenType.Normal, byte opacity = 255)
        {
            Color = color;
            Width = width;
            Height = height;
            Type = pentype;
            Opacity = opacity;
        }

        /// <summary>
        /// Copies all five values from pen, which must not be null; handlers attached to pen are
        /// not carried over.
        /// </summary>
        public WhiteboardPen(WhiteboardPen pen)
        {
            Color = pen.Color;
            Width = pen.Width;
            Height = pen.Height;
            Type = pen.Type;
            Opacity = pen.Opacity;
        }

        /// <summary>
        /// Registered without metadata, so an instance made by the parameterless constructor holds
        /// each type's default until set, for example Width 0.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
           DependencyProperty.Register("Color", typeof(Color), typeof(WhiteboardPen));
        public Color Color
        {
            set
            {
                SetValue(ColorProperty, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged();
                }
            }
            get { return (Color)GetValue(ColorProperty); }
        }

        public static readonly DependencyProperty WidthProperty =
           DependencyProperty.Register("Width", typeof(double), typeof(WhiteboardPen));
        public double Width
        {
            set 
            {
                SetValue(WidthProperty, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged();
                }
            }
            get { return (double)GetValue(WidthProperty); }
        }

        public static readonly DependencyProperty HeightProperty =
           DependencyProperty.Register("Height", typeof(double), typeof(WhiteboardPen));
        public double Height
        {
            set 
            {
                SetValue(HeightProperty, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged();
                }
            }
            get { return (double)GetValue(HeightProperty); }
        }

        public static readonly DependencyProperty TypeProperty =
           DependencyProperty.Register("Type", typeof(WhiteboardPenType), typeof(WhiteboardPen));
        public WhiteboardPenType Type
        {
            set 
            {
                SetValue(TypeProperty, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged();
                }
            }
            get { return (WhiteboardPenType)GetValue(TypeProperty); }
        }

        /// <summary>
        /// Registered as int: the constructor limits the value to a byte, but this setter accepts
        /// any int.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty =
        DependencyProperty.Register("Opacity", typeof(int), typeof(WhiteboardPen));
        public int Opacity
        {
            set
            {
                SetValue(OpacityProperty, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged();
                }
            }
            get { return (int)GetValue(OpacityProperty); }
        }

        /// <summary>
        /// Raised after every setter write, even when the new value equals the old one; handlers
        /// are told nothing about which property changed.
        /// </summary>
        public event PenPropertyChanged PropertyChanged;
    }
}
