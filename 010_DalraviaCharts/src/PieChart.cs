/*
 * Draws a pie chart of one data series and calls Invalidate whenever the series or palette reports
 * a collection change, a property changes, the template is applied or the plot area is resized.
 * Render rebuilds every slice from scratch. It reads the points once, turns their Y values into
 * non-negative sizes, and starts each slice at the sum of the sweeps before it. Tooltips are
 * attached with the same static helper the chart series use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Pie of one data series: point i becomes a PiePiece whose angle is its share of the sum of
    /// the Y values, styled by Palette[i], with the ToolTipTemplate over it. Slices are drawn
    /// clockwise from twelve o'clock on the template's "PlotArea" canvas.
    /// </summary>
    [TemplatePart(Name = "PlotArea", Type = typeof(Canvas))]
    public class PieChart : ChartBase, IPaletteAware
    {
        /// <summary>
        /// The canvas taken from the template. It is null until OnApplyTemplate finds it, and
        /// Render draws nothing while it is null.
        /// </summary>
        private Canvas _plotArea;

        public PieChart()
        {
            DefaultStyleKey = typeof(PieChart);
            // Setting Palette here goes through OnPalettePropertyChanged, so a default palette
            // that reports collection changes is subscribed from the start.
            Palette = new Palette();
        }

        #region Properties

        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette",
            typeof(IPalette), typeof(PieChart), new PropertyMetadata(null, OnPalettePropertyChanged));

        public IPalette Palette
        {
            get { return (IPalette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register("DataSeries",
            typeof(IDataSeries), typeof(PieChart), new PropertyMetadata(null, OnDataSeriesPropertyChanged));

        public IDataSeries DataSeries
        {
            get { return (IDataSeries)GetValue(DataSeriesProperty); }
            set { SetValue(DataSeriesProperty, value); }
        }

        public static readonly DependencyProperty ToolTipEnabledProperty = DependencyProperty.Register("ToolTipEnabled",
            typeof(bool), typeof(PieChart), new PropertyMetadata(false, OnAppearancePropertyChanged));

        public bool ToolTipEnabled
        {
            get { return (bool)GetValue(ToolTipEnabledProperty); }
            set { SetValue(ToolTipEnabledProperty, value); }
        }

        public static readonly DependencyProperty ToolTipTemplateProperty = DependencyProperty.Register("ToolTipTemplate",
            typeof(ControlTemplate), typeof(PieChart), new PropertyMetadata(null, OnAppearancePropertyChanged));

        public ControlTemplate ToolTipTemplate
        {
            get { return (ControlTemplate)GetValue(ToolTipTemplateProperty); }
            set { SetValue(ToolTipTemplateProperty, value); }
        }

        private static void OnAppearancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PieChart)d).Invalidate();
        }

        private static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PieChart)d;
            // Unhooks the previous palette and hooks the new one, so only the current palette can
            // trigger a redraw.
            Subscribe(e, chart.Collection_Changed);
            chart.Invalidate();
        }

        private static void OnDataSeriesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PieChart)d;
            Subscribe(e, chart.Collection_Changed);
            chart.Invalidate();
        }

        /// <summary>
        /// Accepts any values: a null old or new value, or one that does not implement
        /// INotifyCollectionChanged, is simply skipped.
        /// </summary>
        private static void Subscribe(DependencyPropertyChangedEventArgs e, NotifyCollectionChangedEventHandler handler)
        {
            var oldValue = e.OldValue as INotifyCollectionChanged;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= handler;
            }
            var newValue = e.NewValue as INotifyCollectionChanged;
            if (newValue != null)
            {
                newValue.CollectionChanged += handler;
            }
        }

        private void Collection_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region Rendering

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template can be applied more than once; unhooking the previous canvas keeps its
            // resizes from invalidating this chart.
            if (_plotArea != null)
            {
                _plotArea.SizeChanged -= PlotArea_SizeChanged;
            }
            _plotArea = GetTemplateChild("PlotArea") as Canvas;
            if (_plotArea != null)
            {
                _plotArea.SizeChanged += PlotArea_SizeChanged;
            }
            Invalidate();
        }

        private void PlotArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Invalidate();
        }

        protected override void Render()
        {
            if (_plotArea == null)
            {
                return;
            }
            // Clearing happens before the null check, so removing the data series also removes the
            // old slices.
            _plotArea.Children.Clear();
            if (DataSeries == null)
            {
                return;
            }

            List<IDataPoint> points = DataSeries.OfType<IDataPoint>().ToList();
            List<double> values = points.Select(p => ToValue(p.Y)).ToList();
            double total = values.Sum();
            // The pie fits the smaller side of the canvas: a 300 by 200 area gives a radius of
            // 100.
            double radius = Math.Min(_plotArea.ActualWidth, _plotArea.ActualHeight) / 2;
            // All-zero or all-negative values, or an unsized canvas, leave the area empty. This
            // also keeps the division below from dividing by zero.
            if (total <= 0 || radius <= 0)
            {
                return;
            }

            var centre = new Point(_plotArea.ActualWidth / 2, _plotArea.ActualHeight / 2);
            double angle = 0.0;
            for (int i = 0; i < points.Count; i++)
            {
                // Example: values 1, 1 and 2 total 4, giving sweeps of 90, 90 and 180 degrees that
                // start at 0, 90 and 180.
                double sweep = values[i] / total * 360.0;
                var piece = new PiePiece
                {
                    Centre = centre,
                    Radius = radius,
                    StartAngle = angle,
                    SweepAngle = sweep
                };
                if (Palette != null && Palette.Count > 0)
                {
                    // Styles repeat when there are more points than styles: with three styles,
                    // point 3 reuses Palette[0].
                    piece.Style = Palette[i % Palette.Count];
                }
                ChartSeriesCommonBase.AttachToolTip(piece, points[i], ToolTipEnabled, ToolTipTemplate);
                _plotArea.Children.Add(piece);
                angle += sweep;
            }
        }

        /// <summary>
        /// A slice's size; negative and missing values count as nothing.
        /// </summary>
        private static double ToValue(IComparable y)
        {
            // DateTime and string values, and anything not IConvertible, give a size of zero. Such
            // a point still gets a PiePiece, with a sweep of zero.
            if (!(y is IConvertible) || y is DateTime || y is string)
            {
                return 0.0;
            }
            double value = Convert.ToDouble(y, CultureInfo.InvariantCulture);
            return double.IsNaN(value) || value < 0 ? 0.0 : value;
        }

        #endregion
    }
}
