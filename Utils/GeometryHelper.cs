using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Utils
{
    public static class GeometryHelper
    {
        /// <summary>
        /// The shape's outline in the coordinates of its parent, or null for no shape.
        /// </summary>
        public static Geometry GetShapeGeometry(Shape shape)
        {
            if (shape == null)
                return null;
            Geometry geometry = shape.RenderedGeometry.Clone();
            Visual parent = VisualTreeHelper.GetParent(shape) as Visual;
            if (parent != null)
                geometry.Transform = shape.TransformToAncestor(parent) as Transform;
            return geometry;
        }
    }

    public static class MousePoint
    {
        public static double GetDistance(Point a, Point b)
        {
            return (a - b).Length;
        }
    }
}
