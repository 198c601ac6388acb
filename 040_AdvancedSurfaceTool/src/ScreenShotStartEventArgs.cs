/*
 * Routed-event argument holding the data for a screenshot request: the image bytes, the image
 * size, the clip rectangle and its FocusAreaShape. All four values are set once in the constructor
 * and exposed through get-only properties, so handlers cannot reassign them after the event is
 * raised.
 */
using System;
using System.Windows;

namespace AdvancedSurfaceTool
{
    /// <summary>
    /// 點選截圖事件之參數容器
    /// </summary>
    public class ScreenShotStartEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The array reference is stored as given, and ImageBytes returns that same reference.
        /// </summary>
        private readonly Byte[] iamgeBytes;
        private readonly Size imageSize;
        private readonly Rect clipRect;
        private readonly FocusAreaShape clipShape;

        public ScreenShotStartEventArgs(Byte[] iamgeBytes, Size imageSize, Rect clipRect, FocusAreaShape clipShape,
            RoutedEvent routedEvent, Object source)
            : base(routedEvent, source)
        {
            this.iamgeBytes = iamgeBytes;
            this.imageSize = imageSize;
            this.clipRect = clipRect;
            this.clipShape = clipShape;
        }


        public Byte[] ImageBytes
        {
            get { return this.iamgeBytes; }
        }

        public Size ImageSize
        {
            get { return this.imageSize; }
        }

        public Rect ClipRect
        {
            get { return this.clipRect; }
        }

        public FocusAreaShape ClipShape
        {
            get { return this.clipShape; }
        }
    }
}
