/*
 * Abstract base for chart series drawn against an X and a Y axis, both held as dependency
 * properties. Setting either axis caches it and moves an AxisEventRelay subscription from the old
 * axis to the new one. It then calls UpdateDataSeriesWithRanges and UpdateDiscontinuities, runs
 * the overridable AxisChanged hook and raises AxisPropertyChanged. The cached axes drive
 * point-to-screen conversion, renderability checks and the smallest pixel gap between points.
 * InitInternalBase and DeInitInternalBase work as a pair: the first re-creates both relays and
 * binds the root zoom canvas to the axes' Zoom, and the second releases both relays and clears the
 * canvas bindings, each finishing with its subclass hook.
 */
using System;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dalravia.Charts.Primitives;
using Dalravia.CodeGen;

namespace Dalravia.Charts
{
    [InheritsPropertyChangedMember]
    [DependencyPropertyDecl("XAxis", "IAxis", null,
        @"Gets or sets the X axis of the series")]
    [DependencyPropertyDecl("YAxis", "IAxis", null,
        @"Gets or sets the Y axis of the series")]
    public abstract class ChartSeriesBase : ChartSeriesCommonBase,
        IChartSeries
    {
        #region Axis Mediating Properties And Handlers

        static readonly public DependencyProperty XAxisProperty = DependencyProperty.Register("XAxis",
            typeof(IAxis),
            typeof(ChartSeriesBase),
            new PropertyMetadata(null, OnXAxisPropertyChanged));

        /// <summary>
        /// Relay for the current X axis; it is null while XAxis is null and is replaced on every X
        /// axis change and on init.
        /// </summary>
        private AxisEventRelay _xAxisRelay;

        public IAxis XAxis
        {
            get { return (IAxis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        /// <summary>
        /// The cast assumes the owner is a ChartSeriesBase. The instance handler runs before
        /// PropertyChanged, so listeners already see the updated cached axis.
        /// </summary>
        private static void OnXAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartSeriesBase).OnXAxisPropertyChanged(e);
            (d as ChartSeriesBase).OnPropertyChanged("XAxis");
        }

        private void OnXAxisPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The cache is updated first, so CachedXAxis holds the new axis before the update
            // calls, the hook and the event run.
            CachedXAxis = XAxis;

            var oldAxis = (IAxis)e.OldValue;
            var newAxis = (IAxis)e.NewValue;

            // No relay exists when the old axis was null, because SubscribeToAxisRelay returns
            // null for a null axis.
            if (oldAxis != null && _xAxisRelay != null)
            {
                _xAxisRelay.UnSubscribe();
            }

            // Becomes null when the axis is cleared, which stops axis events for X until an axis
            // is set again.
            _xAxisRelay = SubscribeToAxisRelay(newAxis);

            UpdateDataSeriesWithRanges();
            UpdateDiscontinuities();

            AxisChanged(e);

            if (AxisPropertyChanged != null)
            {
                AxisPropertyChanged.Invoke(this, EventArgs.Empty);
            }
        }

        static readonly public DependencyProperty YAxisProperty = DependencyProperty.Register("YAxis",
            typeof(IAxis),
            typeof(ChartSeriesBase),
            new PropertyMetadata(null, OnYAxisPropertyChanged));

        private AxisEventRelay _yAxisRelay;

        public IAxis YAxis
        {
            get { return (IAxis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        private static void OnYAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChartSeriesBase).OnYAxisPropertyChanged(e);
            (d as ChartSeriesBase).OnPropertyChanged("YAxis");
        }

        /// <summary>
        /// Mirrors the X handler step for step, but for the Y axis and its relay.
        /// </summary>
        private void OnYAxisPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            CachedYAxis = YAxis;
           
            var oldAxis = (IAxis)e.OldValue;
            var newAxis = (IAxis)e.NewValue;

            if (oldAxis != null && _yAxisRelay != null)
            {
                _yAxisRelay.UnSubscribe();
            }

            _yAxisRelay = SubscribeToAxisRelay(newAxis);

            UpdateDataSeriesWithRanges();
            UpdateDiscontinuities();

            AxisChanged(e);

            if (AxisPropertyChanged != null)
            {
                AxisPropertyChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after each X or Y axis change, once AxisChanged has run.
        /// </summary>
        protected event EventHandler<EventArgs> AxisPropertyChanged;

        /// <summary>
        /// Plain copies of XAxis and YAxis, set only by the change handlers and read by the
        /// rendering members below.
        /// </summary>
        protected IAxis CachedXAxis { get; private set; }
        protected IAxis CachedYAxis { get; private set; }

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the screen physical position of a given data point - used when positioning labels (so need to correctly determine where each point lies).
        /// </summary>
        /// <param name="dataPoint">The data point for which the position will be determined.</param>
        public override Point GetPointRenderPosition(IDataPoint dataPoint)
        {
            // Points that cannot be rendered map to (NaN, NaN) rather than to a real screen
            // position.
            return IsPointRenderableInternal(dataPoint)
                       ? new Point(
                             CachedXAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint.X),
                             CachedYAxis.GetDataValueAsRenderPositionWithoutZoom(dataPoint.Y))
                       : new Point(double.NaN, double.NaN);
        }

        public override IAxisCommon SelectBaseAxis()
        {
            return CachedXAxis;
        }
        public override IAxisCommon SelectPerpendicularAxis()
        {
            return CachedYAxis;
        }

        #endregion

        #region Protected Members

        protected override bool IsPointRenderableInternal(IDataPoint dataPoint)
        {
            // The minimum and maximum Y values must both be renderable, not only one Y value. A
            // missing axis makes every point unrenderable, so GetPointRenderPosition never reaches
            // a null axis.
            if (dataPoint == null ||
                CachedXAxis == null || CachedYAxis == null ||
                !CachedXAxis.IsDataValueRenderable(dataPoint.X) ||
                !CachedYAxis.IsDataValueRenderable(dataPoint.YValueMinimum) ||
                !CachedYAxis.IsDataValueRenderable(dataPoint.YValueMaximum))
                {
                    return false;
                }
            return true;
        }

        protected override bool AreKeyPropertiesNull()
        {
            // True when anything needed to render is missing, including either axis's ActualRange.
            return CachedXAxis == null
            || CachedYAxis == null
            || DataSeries == null
            || RootZoomCanvas == null
            || CachedXAxis.ActualRange == null
            || CachedYAxis.ActualRange == null;
        }

        protected override double ComputeMinimumDistanceBetweenPoints()
        {
            return ComputeMinimumDistanceBetweenPointsImpl(DataSeries, CachedXAxis, IsPointRenderable);
        }

        /// <summary>
        /// Walks the renderable points in series order and takes the absolute X render distance
        /// from the last accepted point. Points at the same X position are skipped without moving
        /// previousPoint. For example, positions 10, 10, 25, 27 give the gaps 15 and 2, so the
        /// result is 2. Gaps are measured only between neighbours in series order, not across the
        /// whole set. Because every kept distance is positive, the default minLimit of 0 never
        /// stops the walk early. A null series returns double.MaxValue.
        /// </summary>
        internal static double ComputeMinimumDistanceBetweenPointsImpl(IDataSeries dataSeries, IAxis xAxis, Func<IDataPoint, bool> isPointRenderable,
            double minLimit = 0)
        {
            double minDistance = double.MaxValue;
            
            if (dataSeries != null)
            {
                IDataPoint previousPoint = null;

                var renderablePoints = from pt in dataSeries.OfType<IDataPoint>()
                                       where isPointRenderable(pt)
                                       select pt;

                foreach (IDataPoint newPoint in renderablePoints)
                {
                    if (previousPoint != null && newPoint != null)
                    {
                        double distance = Math.Abs(xAxis.GetDataValueAsRenderPositionWithoutZoom(newPoint.X) -
                                                xAxis.GetDataValueAsRenderPositionWithoutZoom(previousPoint.X));
                        if (distance != 0)
                        {
                            minDistance = Math.Min(distance, minDistance);
                            previousPoint = newPoint;

                            if (minDistance < minLimit)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        previousPoint = newPoint;
                        continue;
                    }
                }

                // No nonzero gap was found, for example with fewer than two distinct X positions,
                // so the axis element's width is used instead.
                if (minDistance == double.MaxValue)
                    minDistance = xAxis.Element.ActualWidth; // ie. a visual dimension
            }

            return minDistance;
        }

        protected virtual void AxisChanged(DependencyPropertyChangedEventArgs e)
        {
            // The default reaction is Invalidate only; an override replaces it unless it calls
            // base.
            Invalidate();
        }

        protected sealed override void InitInternalBase()
        {
            //axis relays already exist from designer prop changed handler, so they are released first
            _xAxisRelay.IfNotNull(r => r.UnSubscribe());
            _yAxisRelay.IfNotNull(r => r.UnSubscribe());
            // Relays are built from the current property values, so a series that is deinitialized
            // and then initialized again listens to its axes once more.
            _xAxisRelay = SubscribeToAxisRelay(XAxis);
            _yAxisRelay = SubscribeToAxisRelay(YAxis);

            UpdateChartSeriesAwareDataSeries();

            if (RootZoomCanvas != null)
            {
                // The property paths go through this series, so the canvas zoom follows whichever
                // axis is assigned later.
                RootZoomCanvas.SetBinding(ZoomCanvas.XZoomProperty, new Binding("XAxis.Zoom") { Source = this });
                RootZoomCanvas.SetBinding(ZoomCanvas.YZoomProperty, new Binding("YAxis.Zoom") { Source = this });
            }

            InitInternal();
        }

        protected virtual void InitInternal()
        {
        }

        /// <summary>
        /// Setting each relay to null afterwards stops a later axis change from unsubscribing it a
        /// second time.
        /// </summary>
        protected sealed override void DeInitInternalBase()
        {
            if (_yAxisRelay != null)
            {
                _yAxisRelay.UnSubscribe();
                _yAxisRelay = null;
            }

            if (_xAxisRelay != null)
            {
                _xAxisRelay.UnSubscribe();
                _xAxisRelay = null;
            }

            if (RootZoomCanvas != null)
            {
                // This removes every binding on the canvas, not only the two zoom bindings added
                // in InitInternalBase.
                BindingOperations.ClearAllBindings(RootZoomCanvas);
            }

            DeInitInternal();
        }

        protected virtual void DeInitInternal()
        {
        }

        /// <summary>
        /// Links the data series back to this series only when it implements
        /// IChartSeriesAwareDataSeries; any other series is left alone.
        /// </summary>
        protected override void UpdateChartSeriesAwareDataSeries()
        {
            (DataSeries as IChartSeriesAwareDataSeries).IfNotNull(d => d.ChartSeries = this);
        }

        #endregion

        #region Private Members

        private AxisEventRelay SubscribeToAxisRelay(IAxis newAxis)
        {
            if (newAxis == null) return null;

            // The relay listens only for value-conversion and range-limit changes on the axis.
            AxisEventRelay newRelay = new AxisEventRelay(newAxis,
                AxisEventTypes.ValueConversion |
                AxisEventTypes.ActualRangeLimitsChanged);

            newRelay.AxisEvent += AxisRelay_AxisEvent;

            return newRelay;
        }

        private void AxisRelay_AxisEvent(object sender, AxisEventRelayEventArgs e)
        {
            // Discontinuities are recomputed only for value-conversion events, while both event
            // kinds invalidate the series.
            if (e.AxisEvent == AxisEventTypes.ValueConversion)
            {
                UpdateDiscontinuities();
            }

            Invalidate(); //any simulated discontinuites in series dataseries needs to come out if range becomes valid again, so update when range updates
        }

        #endregion
    }
}
