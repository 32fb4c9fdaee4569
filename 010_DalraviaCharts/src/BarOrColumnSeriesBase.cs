/*
 * Draws one rectangle per data point, spanning from the value axis' base to the point's rendered
 * position, and offsets it within a slot centred on the point. The slot comes from the smallest
 * spacing between points in the category direction. Each series takes the share given by its place
 * among its kind in the owner's series list. Every rectangle gets the series' fill and tooltip and
 * is added to the zoom canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Columns (upright, at each X) or bars (lying, at each Y) from zero to the value. The series of
    /// one kind in a chart share each slot side by side: the slot is 80% of the smallest gap
    /// between points, split evenly among them in the chart's order.
    /// </summary>
    public abstract class BarOrColumnSeriesBase : ChartSeriesBase, IBarOrColumnSeries
    {
        private const double SlotFraction = 0.8;

        protected BarOrColumnSeriesBase(BarSeriesType barSeriesType)
        {
            BarSeriesType = barSeriesType;
        }

        public BarSeriesType BarSeriesType { get; private set; }

        public static readonly DependencyProperty PointFillProperty = DependencyProperty.Register("PointFill",
            typeof(Brush), typeof(BarOrColumnSeriesBase), new PropertyMetadata(Brushes.SteelBlue, OnAppearancePropertyChanged));

        public Brush PointFill
        {
            get { return (Brush)GetValue(PointFillProperty); }
            set { SetValue(PointFillProperty, value); }
        }

        private bool IsColumn
        {
            get { return BarSeriesType == BarSeriesType.ColumnSeries; }
        }

        protected override void RenderPoints(IList<IDataPoint> points)
        {
            List<IBarOrColumnSeries> sideBySide = Owner != null
                ? Owner.Series.OfType<IBarOrColumnSeries>().Where(s => s.BarSeriesType == BarSeriesType).ToList()
                : new List<IBarOrColumnSeries> { this };
            // A series not found in the list (index -1) is drawn in the first position.
            int index = Math.Max(0, sideBySide.IndexOf(this));

            List<Point> positions = points.Select(GetPointRenderPosition).ToList();
            double gap = IsColumn
                ? ComputeMinimumDistanceBetweenPoints()
                : MinimumGap(positions.Select(p => p.Y), CachedYAxis.Element.ActualHeight);
            double slot = gap * SlotFraction;
            double width = slot / sideBySide.Count;

            IAxis valueAxis = IsColumn ? CachedYAxis : CachedXAxis;
            double basePosition = valueAxis.GetDataValueAsRenderPositionWithoutZoom(GetBaseValue(valueAxis.ActualRange));

            for (int i = 0; i < points.Count; i++)
            {
                var shape = new Rectangle { Fill = PointFill };
                if (IsColumn)
                {
                    // Example: a gap of 50 gives a slot of 40, so two series are each 20 wide; for
                    // a point at X 100, the first column spans 80 to 100 and the second 100 to
                    // 120.
                    double left = positions[i].X - slot / 2 + index * width;
                    // Min and Max let a value on either side of the base draw a rectangle that
                    // grows away from it.
                    shape.SetFromPoints(left, Math.Min(basePosition, positions[i].Y), left + width, Math.Max(basePosition, positions[i].Y));
                }
                else
                {
                    double top = positions[i].Y - slot / 2 + index * width;
                    shape.SetFromPoints(Math.Min(basePosition, positions[i].X), top, Math.Max(basePosition, positions[i].X), top + width);
                }
                AttachToolTip(shape, points[i], ToolTipEnabled, ToolTipTemplate);
                RootZoomCanvas.Children.Add(shape);
            }
        }

        /// <summary>
        /// Zero, held within the value axis' range; the range's minimum on an axis of dates.
        /// </summary>
        private static IComparable GetBaseValue(IRange range)
        {
            if (!range.IsValueValid(0.0))
            {
                return range.Minimum;
            }
            double min = Convert.ToDouble(range.Minimum);
            double max = Convert.ToDouble(range.Maximum);
            // Zero is clamped into the range: 5 to 20 gives 5, -10 to -2 gives -2, and -3 to 8
            // gives 0.
            return Math.Min(Math.Max(0.0, min), max);
        }

        private static double MinimumGap(IEnumerable<double> positions, double fallback)
        {
            // Distinct drops repeated positions, so points at the same spot don't make the gap
            // zero.
            List<double> sorted = positions.Distinct().OrderBy(p => p).ToList();
            double gap = double.MaxValue;
            for (int i = 1; i < sorted.Count; i++)
            {
                gap = Math.Min(gap, sorted[i] - sorted[i - 1]);
            }
            // A gap still at MaxValue means no pair was compared, that is, there were fewer than
            // two distinct positions.
            return gap == double.MaxValue ? fallback : gap;
        }
    }
}
