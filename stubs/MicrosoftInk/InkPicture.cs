// Stand-in for Microsoft.Ink (Tablet PC SDK): InkPicture, Ink and StrokesEventArgs.
// This is a stand-in, not the real ink library: a WinForms picture box that collects the mouse/pen
// strokes drawn on it and raises Ink.InkAdded with the id of each finished stroke.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Ink
{
    public delegate void StrokesEventHandler(object sender, StrokesEventArgs e);

    public class StrokesEventArgs : EventArgs
    {
        public StrokesEventArgs(int[] strokeIds)
        {
            StrokeIds = strokeIds;
        }

        public int[] StrokeIds { get; private set; }
    }

    /// <summary>
    /// The strokes collected so far; a stroke's id is its 1-based position.
    /// </summary>
    public class Ink
    {
        private readonly List<Point[]> strokes = new List<Point[]>();

        public event StrokesEventHandler InkAdded;

        internal void AddStroke(Point[] points)
        {
            strokes.Add(points);
            if (InkAdded != null)
            {
                InkAdded(this, new StrokesEventArgs(new[] { strokes.Count }));
            }
        }
    }

    public class InkPicture : PictureBox
    {
        private List<Point> current;

        public InkPicture()
        {
            Ink = new Ink();
        }

        public Ink Ink { get; private set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            current = new List<Point> { e.Location };
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (current != null)
            {
                current.Add(e.Location);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (current != null)
            {
                current.Add(e.Location);
                Ink.AddStroke(current.ToArray());
                current = null;
            }
            base.OnMouseUp(e);
        }
    }
}
