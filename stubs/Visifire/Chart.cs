// Stand-in for the Visifire WPF chart library (assembly WPFVisifire.Charts), which is not on NuGet.
// It holds only what the word evaluation card sets and calls, and draws the first series as plain
// columns scaled to the first Y axis' Maximum, with the X labels under them. It is a stand-in.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Visifire.Charts
{
    /// <summary>
    /// Unlike Visifire, which draws axes and animates or scrolls as its settings ask, this stub
    /// stores those settings and ignores them: it draws only the first series, as columns half a
    /// slot wide and centred in equal slots, with heights clamped to the first Y axis' Maximum (100
    /// when there is no axis or it is not positive) and each X label centred under its column.
    /// </summary>
    public enum RenderAs
    {
        Column
    }

    public class Chart : Control
    {
        public Chart()
        {
            AxesX = new Collection<Axis>();
            AxesY = new Collection<Axis>();
            Series = new Collection<DataSeries>();
            IsVisibleChanged += (s, e) => InvalidateVisual();
        }

        public bool ScrollingEnabled { get; set; }

        public bool AnimationEnabled { get; set; }

        public System.TimeSpan AnimationDuration { get; set; }

        public Collection<Axis> AxesX { get; set; }

        public Collection<Axis> AxesY { get; set; }

        public PlotArea PlotArea { get; set; }

        public Collection<DataSeries> Series { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (Series.Count == 0 || Series[0].DataPoints.Count == 0)
            {
                return;
            }
            DataSeries series = Series[0];
            double max = AxesY.Count > 0 && AxesY[0].Maximum > 0 ? AxesY[0].Maximum : 100;
            double bottom = ActualHeight - (PlotArea != null ? PlotArea.Margin.Bottom : 0);
            double slot = ActualWidth / series.DataPoints.Count;
            for (int i = 0; i < series.DataPoints.Count; i++)
            {
                DataPoint point = series.DataPoints[i];
                double height = bottom * System.Math.Min(point.YValue, max) / max;
                dc.DrawRectangle(series.Color ?? Brushes.SteelBlue, null, new Rect(i * slot + slot / 4, bottom - height, slot / 2, height));
                if (point.AxisXLabel != null)
                {
                    var text = new FormattedText(point.AxisXLabel, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                        new Typeface("Arial"), point.LabelFontSize > 0 ? point.LabelFontSize : 12, Brushes.Black);
                    dc.DrawText(text, new Point(i * slot + (slot - text.Width) / 2, bottom));
                }
            }
        }
    }

    public class Axis
    {
        public double Maximum { get; set; }

        public double Interval { get; set; }

        public AxisLabels AxisLabels { get; set; }
    }

    public class AxisLabels
    {
        public double Angle { get; set; }

        public double FontSize { get; set; }
    }

    public class PlotArea
    {
        public bool ShadowEnabled { get; set; }

        public Thickness Margin { get; set; }
    }

    public class DataSeries
    {
        public DataSeries()
        {
            DataPoints = new Collection<DataPoint>();
        }

        public bool AnimationEnabled { get; set; }

        public RenderAs RenderAs { get; set; }

        public Brush Color { get; set; }

        public bool LightingEnabled { get; set; }

        public Collection<DataPoint> DataPoints { get; set; }
    }

    public class DataPoint
    {
        public double YValue { get; set; }

        public string AxisXLabel { get; set; }

        public double LabelFontSize { get; set; }
    }
}

namespace Visifire.Commons.Controls
{
    /// <summary>
    /// The chart's axis scroll bar. The stand-in chart never scrolls, so it never shows one.
    /// </summary>
    public class ZoomBar : Control
    {
    }
}
