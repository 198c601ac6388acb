/*
 * Extension methods that set a Shape's border to dashed, solid or hidden through StrokeDashArray
 * and StrokeThickness. Both visible styles use a width of 3, so they overwrite the width of 5 that
 * Hotspot sets for non-Normal states.
 */
using System.Windows.Shapes;
using System.Windows.Media;

namespace EBookLib
{
    public static class ShapeExtension
    {
        private const double AREA_SHAPE_BORDE_THICKNESS = 3;
        private static readonly DoubleCollection HotspotStrokeDashArray = new DoubleCollection(new double[] { 3 });

        static ShapeExtension()
        {
           
        }

        public static void ShowBorder(this Shape shape, bool hasStrokeDash)
        {
            if (hasStrokeDash)
            {
                shape.StrokeDashArray = HotspotStrokeDashArray;
                shape.StrokeThickness = AREA_SHAPE_BORDE_THICKNESS;

            }
            else
            {
                shape.StrokeDashArray = null;
                shape.StrokeThickness = AREA_SHAPE_BORDE_THICKNESS;
            }
        }

        /// <summary>
        /// Leaves the dash pattern as it is, so the next ShowBorder sets both values again.
        /// </summary>
        public static void HideBorder(this Shape shape)
        {
            shape.StrokeThickness = 0;
        }
    }
}
