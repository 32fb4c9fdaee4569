/*
 * Hosts a set of chart series with one primary X and Y axis, keeping series, axes and template
 * parts wired together. Adding or removing series, by replacing the Series collection or through
 * its change events, attaches or detaches them: owner, data-change subscription, missing axes and
 * the series element in the SeriesHost panel. Assigning an axis hands it to every series that had
 * none or had the old one. Every change ends in Invalidate, and Render then recomputes each axis'
 * actual range from the valid series on it before the axes and then the series redraw, so series
 * draw against up-to-date ranges.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Cartesian chart: a title, an X axis below and a Y axis left of the plot area, and the series
    /// drawn on it. When a series is added and an axis is missing, the chart makes one from the
    /// series' first point (a DateTimeAxis for dates, else a LinearAxis; a LinearAxis for Y). Each
    /// redraw sets the axes' ranges from the series' data, then the axes and series draw.
    /// </summary>
    [TemplatePart(Name = "PlotArea", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "GridlinesCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "SeriesHost", Type = typeof(Panel))]
    public class Chart : ChartBase
    {
        /// <summary>
        /// Template part whose size gives PlotAreaSize and whose SizeChanged triggers an axis
        /// relayout; null until a template with that part is applied.
        /// </summary>
        private FrameworkElement _plotArea;
        /// <summary>
        /// Panel holding the series' elements; while it is null, attached series are kept but not
        /// shown until OnApplyTemplate adds their elements.
        /// </summary>
        private Panel _seriesHost;

        public Chart()
        {
            DefaultStyleKey = typeof(Chart);
            // Each chart gets its own collection here, since a default value in the property
            // metadata would be one instance shared by all charts.
            Series = new SeriesCollection<IChartSeries>();
        }

        #region Properties

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register("Series",
            typeof(SeriesCollection<IChartSeries>), typeof(Chart), new PropertyMetadata(null, OnSeriesPropertyChanged));

        public SeriesCollection<IChartSeries> Series
        {
            get { return (SeriesCollection<IChartSeries>)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register("XAxis",
            typeof(IAxis), typeof(Chart), new PropertyMetadata(null, OnAxisPropertyChanged));

        public IAxis XAxis
        {
            get { return (IAxis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register("YAxis",
            typeof(IAxis), typeof(Chart), new PropertyMetadata(null, OnAxisPropertyChanged));

        public IAxis YAxis
        {
            get { return (IAxis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        /// <summary>
        /// A series may take these instead of the primary axes (AxisInitialisationHelper); this
        /// chart draws no secondary axis of its own.
        /// </summary>
        public IAxis SecondaryXAxis { get; set; }

        public IAxis SecondaryYAxis { get; set; }

        /// <summary>
        /// Size of the plot area, the length of the axes.
        /// </summary>
        internal Size PlotAreaSize
        {
            // Zero by zero before a template is applied or when the template has no PlotArea part.
            get { return _plotArea != null ? new Size(_plotArea.ActualWidth, _plotArea.ActualHeight) : new Size(0, 0); }
        }

        internal Canvas GridlinesCanvas { get; private set; }

        #endregion

        #region Series and axes

        private static void OnSeriesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (Chart)d;
            var oldSeries = e.OldValue as SeriesCollection<IChartSeries>;
            if (oldSeries != null)
            {
                oldSeries.CollectionChanged -= chart.Series_CollectionChanged;
                // A copy is enumerated, so the loop does not depend on the old collection staying
                // unchanged while its series are detached.
                foreach (IChartSeries series in oldSeries.ToList())
                {
                    chart.DetachSeries(series);
                }
            }
            var newSeries = e.NewValue as SeriesCollection<IChartSeries>;
            if (newSeries != null)
            {
                newSeries.CollectionChanged += chart.Series_CollectionChanged;
                // Series already in the new collection are attached here, because its change
                // events only report later changes.
                foreach (IChartSeries series in newSeries)
                {
                    chart.AttachSeries(series);
                }
            }
            chart.Invalidate();
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset event lists no old items, so every series still held by the shadow list is
            // detached here; other actions are handled from OldItems and NewItems below.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear: the shadow list still holds what was removed.
                foreach (IChartSeries series in Series.ShadowedCollection.ToList())
                {
                    DetachSeries(series);
                }
            }
            // A Replace carries both lists, so the old series are detached before the new ones are
            // attached.
            if (e.OldItems != null)
            {
                foreach (IChartSeries series in e.OldItems)
                {
                    DetachSeries(series);
                }
            }
            if (e.NewItems != null)
            {
                foreach (IChartSeries series in e.NewItems)
                {
                    AttachSeries(series);
                }
            }
            Invalidate();
        }

        private void AttachSeries(IChartSeries series)
        {
            // Only series derived from ChartSeriesCommonBase learn their owner; other series are
            // still subscribed and drawn.
            var owned = series as ChartSeriesCommonBase;
            if (owned != null)
            {
                owned.Owner = this;
            }
            series.DataSeriesCollectionChanged += Series_DataSeriesCollectionChanged;

            // EnsureAxes runs first, so that for a series with points the chart's axes exist by
            // the time InitAxes runs.
            EnsureAxes(series);
            new AxisInitialisationHelper(this, series, false).InitAxes();

            // The Parent check keeps an element already placed in a panel from being added a
            // second time; without a SeriesHost the element waits for OnApplyTemplate.
            if (_seriesHost != null && series.Element != null && series.Element.Parent == null)
            {
                _seriesHost.Children.Add(series.Element);
            }
        }

        private void DetachSeries(IChartSeries series)
        {
            // Unsubscribing comes first, so no data change raised from here on invalidates the
            // chart for this series; the owner is cleared last.
            series.DataSeriesCollectionChanged -= Series_DataSeriesCollectionChanged;
            series.DeInit();
            if (_seriesHost != null && series.Element != null)
            {
                _seriesHost.Children.Remove(series.Element);
            }
            var owned = series as ChartSeriesCommonBase;
            if (owned != null)
            {
                owned.Owner = null;
            }
        }

        private void Series_DataSeriesCollectionChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Makes the missing axes from the series' first point, so that they exist as soon as the
        /// series is added.
        /// </summary>
        private void EnsureAxes(IChartSeries series)
        {
            // Only the first point decides the X axis type; for a null or empty data series no
            // axis is made, and Render tries again with the first valid series.
            IDataPoint first = series.DataSeries != null ? series.DataSeries.OfType<IDataPoint>().FirstOrDefault() : null;
            if (first == null)
            {
                return;
            }
            if (XAxis == null)
            {
                // A first X of type DateTime gives a DateTimeAxis; an int or double gives a
                // LinearAxis.
                XAxis = first.X is DateTime ? (IAxis)new DateTimeAxis() : new LinearAxis();
            }
            if (YAxis == null)
            {
                YAxis = new LinearAxis();
            }
        }

        private static void OnAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (Chart)d;
            var oldAxis = e.OldValue as AxisBase;
            if (oldAxis != null)
            {
                // The old axis is detached from this chart before the new one takes over.
                oldAxis.Detach();
            }
            var newAxis = e.NewValue as AxisBase;
            if (newAxis != null)
            {
                newAxis.Owner = chart;
                // The direction comes from which property changed, so the same axis type serves as
                // X or Y.
                newAxis.Direction = e.Property == XAxisProperty ? AxisDirection.X : AxisDirection.Y;
            }
            foreach (IChartSeries series in chart.Series)
            {
                // Series that chose their own axis keep it; only those with none or with the
                // replaced axis follow the chart. A series on SecondaryXAxis, for example, is
                // untouched when XAxis changes.
                if (e.Property == XAxisProperty && (series.XAxis == null || series.XAxis == e.OldValue))
                {
                    series.XAxis = (IAxis)e.NewValue;
                }
                if (e.Property == YAxisProperty && (series.YAxis == null || series.YAxis == e.OldValue))
                {
                    series.YAxis = (IAxis)e.NewValue;
                }
            }
            chart.Invalidate();
        }

        #endregion

        #region Template and rendering

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_seriesHost != null)
            {
                // Elements leave the old template's host before the parts are looked up again;
                // once removed their Parent is null, so the loop below can add them to the new
                // host.
                _seriesHost.Children.Clear();
            }
            if (_plotArea != null)
            {
                // The old plot area is unhooked so a discarded template cannot trigger relayouts.
                _plotArea.SizeChanged -= PlotArea_SizeChanged;
            }

            _plotArea = GetTemplateChild("PlotArea") as FrameworkElement;
            GridlinesCanvas = GetTemplateChild("GridlinesCanvas") as Canvas;
            _seriesHost = GetTemplateChild("SeriesHost") as Panel;

            if (_plotArea != null)
            {
                _plotArea.SizeChanged += PlotArea_SizeChanged;
            }
            if (_seriesHost != null)
            {
                foreach (IChartSeries series in Series)
                {
                    if (series.Element != null && series.Element.Parent == null)
                    {
                        _seriesHost.Children.Add(series.Element);
                    }
                }
            }
            Invalidate();
        }

        private void PlotArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // OfType skips null axes and axes not derived from AxisBase.
            foreach (AxisBase axis in new[] { XAxis, YAxis }.OfType<AxisBase>())
            {
                axis.OnRenderLengthChanged();
            }
            Invalidate();
        }

        /// <summary>
        /// Sets each axis' actual range from the series drawn on it, then has the axes and the
        /// series draw (the InvalidationHandler runs them after this chart).
        /// </summary>
        protected override void Render()
        {
            // Only series with valid data take part in the ranges; every series is still
            // initialised and invalidated.
            List<IChartSeries> valid = Series.Where(s => s.IsDataSeriesValid()).ToList();
            if (valid.Count > 0)
            {
                // Covers the case where no series had points when it was attached, so no axis was
                // made then.
                EnsureAxes(valid[0]);
            }
            foreach (IChartSeries series in Series)
            {
                new AxisInitialisationHelper(this, series, false).InitAxes();
            }

            // A single bar or column series switches on the X padding and the Y zero baseline for
            // the whole chart.
            bool hasColumns = valid.OfType<IBarOrColumnSeries>().Any();

            if (XAxis != null)
            {
                // The range comes from the axis itself, so its type fits the axis, dates for a
                // DateTimeAxis.
                IRange range = XAxis.CreateRange();
                foreach (IChartSeries series in valid.Where(s => s.XAxis == XAxis))
                {
                    // Only series drawn on this axis count; series on a secondary axis do not
                    // widen the primary one.
                    range.GrowByRange(series.XRange);
                }
                if (hasColumns && range.IsValid)
                {
                    // Half a column's room at each end for evenly spaced points.
                    int count = valid.OfType<IBarOrColumnSeries>().Max(s => s.DataSeries.OfType<IDataPoint>().Count());
                    // With 5 points the factor is 0.5 / 4 = 0.125; a single point gives
                    // Math.Max(1, 0) = 1 and a factor of 0.5, which avoids dividing by zero.
                    range.GrowByFactor(0.5 / Math.Max(1, count - 1), true, true);
                }
                // With no valid data the axis gets null instead of an invalid range.
                XAxis.SetActualRange(range.IsValid ? range : null);
                XAxis.GrowActualRange();
                XAxis.Invalidate();
            }

            if (YAxis != null)
            {
                IRange range = YAxis.CreateRange();
                foreach (IChartSeries series in valid.Where(s => s.YAxis == YAxis))
                {
                    range.GrowByRange(series.YRange);
                }
                // Growing by 0.0 pulls zero into the range, so Y values from 3 to 8 give 0 to 8.
                if (hasColumns && range.IsValid)
                {
                    // Columns stand on zero.
                    range.Grow(0.0);
                }
                YAxis.SetActualRange(range.IsValid ? range : null);
                YAxis.GrowActualRange();
                YAxis.Invalidate();
            }

            // Series redraw last, after both axes have their new ranges; all series are
            // invalidated, valid or not.
            foreach (IChartSeries series in Series)
            {
                series.Invalidate();
            }
        }

        #endregion
    }
}
