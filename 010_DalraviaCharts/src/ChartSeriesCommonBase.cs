using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Base of every series: holds the data series, the ranges of its values, the tooltip settings,
    /// and the "RootZoomCanvas" of its template that it draws its shapes on. A redraw clears the
    /// canvas and hands the renderable points, in the series' order, to RenderPoints.
    /// </summary>
    [TemplatePart(Name = "RootZoomCanvas", Type = typeof(ZoomCanvas))]
    public abstract class ChartSeriesCommonBase : Control, IChartSeriesCommon
    {
        #region Properties

        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register("DataSeries",
            typeof(IDataSeries), typeof(ChartSeriesCommonBase), new PropertyMetadata(null, OnDataSeriesPropertyChanged));

        public IDataSeries DataSeries
        {
            get { return (IDataSeries)GetValue(DataSeriesProperty); }
            set { SetValue(DataSeriesProperty, value); }
        }

        public static readonly DependencyProperty ToolTipEnabledProperty = DependencyProperty.Register("ToolTipEnabled",
            typeof(bool), typeof(ChartSeriesCommonBase), new PropertyMetadata(false, OnAppearancePropertyChanged));

        public bool ToolTipEnabled
        {
            get { return (bool)GetValue(ToolTipEnabledProperty); }
            set { SetValue(ToolTipEnabledProperty, value); }
        }

        /// <summary>
        /// Template of the ToolTip shown over each point; its DataContext is the data point (X, Y).
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty = DependencyProperty.Register("ToolTipTemplate",
            typeof(ControlTemplate), typeof(ChartSeriesCommonBase), new PropertyMetadata(null, OnAppearancePropertyChanged));

        public ControlTemplate ToolTipTemplate
        {
            get { return (ControlTemplate)GetValue(ToolTipTemplateProperty); }
            set { SetValue(ToolTipTemplateProperty, value); }
        }

        public static readonly DependencyProperty NormalStyleProperty = DependencyProperty.Register("NormalStyle",
            typeof(Style), typeof(ChartSeriesCommonBase), new PropertyMetadata(null, OnAppearancePropertyChanged));

        public Style NormalStyle
        {
            get { return (Style)GetValue(NormalStyleProperty); }
            set { SetValue(NormalStyleProperty, value); }
        }

        public bool IsDisplayedOnLegend { get; set; }

        protected static void OnAppearancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartSeriesCommonBase)d).Invalidate();
        }

        public FrameworkElement Element
        {
            get { return this; }
        }

        /// <summary>
        /// The chart that draws this series; set by the chart.
        /// </summary>
        internal Chart Owner { get; set; }

        protected ZoomCanvas RootZoomCanvas { get; private set; }

        #endregion

        #region Data series

        private static void OnDataSeriesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ChartSeriesCommonBase)d;
            var oldSeries = e.OldValue as IDataSeries;
            if (oldSeries != null)
            {
                oldSeries.CollectionChanged -= series.DataSeries_CollectionChanged;
            }
            var newSeries = e.NewValue as IDataSeries;
            if (newSeries != null)
            {
                newSeries.CollectionChanged += series.DataSeries_CollectionChanged;
            }
            series.UpdateChartSeriesAwareDataSeries();
            series.OnPropertyChanged("DataSeries");
            series.RaiseDataSeriesCollectionChanged();
        }

        private void DataSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseDataSeriesCollectionChanged();
        }

        private void RaiseDataSeriesCollectionChanged()
        {
            if (DataSeriesCollectionChanged != null)
            {
                DataSeriesCollectionChanged(this, EventArgs.Empty);
            }
            Invalidate();
        }

        public event EventHandler<EventArgs> DataSeriesCollectionChanged;

        public virtual bool IsDataSeriesValid()
        {
            return DataSeries != null && DataSeries.OfType<IDataPoint>().Any();
        }

        /// <summary>
        /// Range of the X values, in the kind of range the base axis makes.
        /// </summary>
        public virtual IRange XRange
        {
            get { return ComputeRange(SelectBaseAxis(), p => new[] { p.X }); }
        }

        /// <summary>
        /// Range of the Y values (each point's minimum and maximum).
        /// </summary>
        public virtual IRange YRange
        {
            get { return ComputeRange(SelectPerpendicularAxis(), p => new[] { p.YValueMinimum, p.YValueMaximum }); }
        }

        private IRange ComputeRange(IAxisCommon axis, Func<IDataPoint, IComparable[]> values)
        {
            if (axis == null || DataSeries == null)
            {
                return null;
            }
            IRange range = axis.CreateRange();
            foreach (IDataPoint point in DataSeries.OfType<IDataPoint>())
            {
                foreach (IComparable value in values(point))
                {
                    if (range.IsValueValid(value))
                    {
                        range.Grow(value);
                    }
                }
            }
            return range;
        }

        /// <summary>
        /// The order the points are drawn in (X then Y unless a series wants another).
        /// </summary>
        internal virtual Comparison<IDataPoint> DesiredComparisonMethod()
        {
            return DataPointComparison.CompareByXThenY();
        }

        protected IList<IDataPoint> GetRenderablePoints()
        {
            return DataSeries.GetSearchableSeries(DesiredComparisonMethod())
                .OfType<IDataPoint>()
                .Where(IsPointRenderable)
                .ToList();
        }

        #endregion

        #region Axes and points

        public abstract IAxisCommon SelectBaseAxis();

        public abstract IAxisCommon SelectPerpendicularAxis();

        /// <summary>
        /// Pixel position of the point in the plot area, or (NaN, NaN) when it cannot be drawn.
        /// </summary>
        public abstract Point GetPointRenderPosition(IDataPoint dataPoint);

        public bool IsPointRenderable(IDataPoint dataPoint)
        {
            return IsPointRenderableInternal(dataPoint);
        }

        protected abstract bool IsPointRenderableInternal(IDataPoint dataPoint);

        protected abstract bool AreKeyPropertiesNull();

        protected abstract double ComputeMinimumDistanceBetweenPoints();

        /// <summary>
        /// New axes mean new ranges: the chart works them out again.
        /// </summary>
        protected void UpdateDataSeriesWithRanges()
        {
            if (Owner != null)
            {
                Owner.Invalidate();
            }
        }

        /// <summary>
        /// The axes of this library have no discontinuities (excluded periods), so there is nothing
        /// to update; a series over such an axis would override this.
        /// </summary>
        protected virtual void UpdateDiscontinuities()
        {
        }

        protected virtual void UpdateChartSeriesAwareDataSeries()
        {
        }

        #endregion

        #region Life cycle and rendering

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RootZoomCanvas = GetTemplateChild("RootZoomCanvas") as ZoomCanvas;
            Init();
        }

        public void Init()
        {
            InitInternalBase();
            Invalidate();
        }

        public void DeInit()
        {
            DeInitInternalBase();
            if (RootZoomCanvas != null)
            {
                RootZoomCanvas.Children.Clear();
            }
        }

        protected abstract void InitInternalBase();

        protected abstract void DeInitInternalBase();

        public void Invalidate()
        {
            InvalidationHandler.RequestInvalidation(this);
        }

        public void DoInvalidate()
        {
            if (!AreKeyPropertiesNull())
            {
                RootZoomCanvas.Children.Clear();
                RenderPoints(GetRenderablePoints());
            }
            if (InvalidationEnded != null)
            {
                InvalidationEnded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Draws the points (already renderable and in order) on RootZoomCanvas.
        /// </summary>
        protected abstract void RenderPoints(IList<IDataPoint> points);

        public bool Rendered { get; set; }

        public event EventHandler InvalidationEnded;

        /// <summary>
        /// Gives the element a ToolTip over the point when tooltips are on; the pie's slices use it too.
        /// </summary>
        internal static void AttachToolTip(FrameworkElement element, IDataPoint dataPoint, bool enabled, ControlTemplate template)
        {
            if (!enabled)
            {
                return;
            }
            var toolTip = new ToolTip { DataContext = dataPoint, Content = dataPoint };
            if (template != null)
            {
                toolTip.Template = template;
            }
            element.ToolTip = toolTip;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
