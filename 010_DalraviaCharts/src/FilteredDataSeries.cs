/*
 * Presents another data series through an optional filter strategy and keeps that strategy in step
 * with its inputs. Setting OriginalDataSeries or FilterStrategy moves the matching event
 * subscription, re-initialises the strategy and raises Reset. Setting ChartSeries moves its
 * subscription and re-initialises and resets only when the axes it offers differ from the ones
 * held. Axis range and conversion events reach the strategy through AxisEventRelay objects, which
 * UpdateAxes rebuilds whenever the axes change. Enumeration and search go to the strategy once it
 * reports itself initialised, and to the original series otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// A data series that shows the points its FilterStrategy picks from OriginalDataSeries. The
    /// chart series drawing it hands itself over (ChartSeries), so the strategy gets that series'
    /// axes and hears of their range changes; the chart series is handed on to an original series
    /// that is filtered too. Without a strategy, the original points are shown as they are.
    /// </summary>
    public class FilteredDataSeries : IChartSeriesAwareDataSeries
    {
        /// <summary>
        /// The series being filtered. Its CollectionChanged is followed only while it is held here,
        /// and the setter moves that subscription when the series is replaced.
        /// </summary>
        private IDataSeries _originalDataSeries;
        private IFilterStrategy _filterStrategy;
        private IChartSeries _chartSeries;
        /// <summary>
        /// The axes last given to the strategy. UpdateAxes compares the chart series' current axes
        /// with these to tell whether anything changed.
        /// </summary>
        private IAxis _xAxis;
        private IAxis _yAxis;
        /// <summary>
        /// Relays that hold the axis event subscriptions. Each one is unsubscribed before it is
        /// dropped, so an old axis stops reaching the strategy.
        /// </summary>
        private AxisEventRelay _xAxisRelay;
        private AxisEventRelay _yAxisRelay;

        public string Title { get; set; }

        public IDataSeries OriginalDataSeries
        {
            get { return _originalDataSeries; }
            set
            {
                // Unhooking first stops the replaced series from resetting this one after it is
                // gone.
                if (_originalDataSeries != null)
                {
                    _originalDataSeries.CollectionChanged -= OriginalDataSeries_CollectionChanged;
                }
                _originalDataSeries = value;
                if (_originalDataSeries != null)
                {
                    _originalDataSeries.CollectionChanged += OriginalDataSeries_CollectionChanged;
                }
                // The chart series is handed on before InitStrategy, so a chart-series-aware
                // original already follows it when the strategy is initialised with that original.
                HandOnChartSeries();
                InitStrategy();
                RaiseReset();
            }
        }

        public IFilterStrategy FilterStrategy
        {
            get { return _filterStrategy; }
            set
            {
                // A strategy set before the chart series is known is initialised with null axes,
                // and UpdateAxes initialises it again once axes arrive. Setting null makes
                // IsFiltered false, so the original points show again after the Reset.
                if (_filterStrategy != null)
                {
                    _filterStrategy.CollectionChanged -= FilterStrategy_CollectionChanged;
                }
                _filterStrategy = value;
                if (_filterStrategy != null)
                {
                    _filterStrategy.CollectionChanged += FilterStrategy_CollectionChanged;
                }
                InitStrategy();
                RaiseReset();
            }
        }

        /// <summary>
        /// The chart series that draws this data series; set by that series.
        /// </summary>
        public IChartSeries ChartSeries
        {
            get { return _chartSeries; }
            set
            {
                // Detaching from the old chart series keeps its later axis swaps from moving this
                // series.
                if (_chartSeries != null)
                {
                    _chartSeries.PropertyChanged -= ChartSeries_PropertyChanged;
                }
                _chartSeries = value;
                if (_chartSeries != null)
                {
                    _chartSeries.PropertyChanged += ChartSeries_PropertyChanged;
                }
                HandOnChartSeries();
                UpdateAxes();
            }
        }

        private void ChartSeries_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only axis swaps matter here; every other property change of the chart series is
            // ignored.
            if (e.PropertyName == "XAxis" || e.PropertyName == "YAxis")
            {
                UpdateAxes();
            }
        }

        private void HandOnChartSeries()
        {
            var aware = _originalDataSeries as IChartSeriesAwareDataSeries;
            if (aware != null)
            {
                aware.ChartSeries = _chartSeries;
            }
        }

        /// <summary>
        /// Follows the chart series' axes: listens to their range and conversion changes and gives
        /// them to the strategy.
        /// </summary>
        private void UpdateAxes()
        {
            IAxis xAxis = _chartSeries != null ? _chartSeries.XAxis : null;
            IAxis yAxis = _chartSeries != null ? _chartSeries.YAxis : null;
            // When nothing changed, returning here avoids rebuilding the relays and
            // re-initialising the strategy, for example when ChartSeries is set again to a series
            // with the same axes.
            if (xAxis == _xAxis && yAxis == _yAxis)
            {
                return;
            }

            if (_xAxisRelay != null)
            {
                _xAxisRelay.UnSubscribe();
                _xAxisRelay = null;
            }
            if (_yAxisRelay != null)
            {
                _yAxisRelay.UnSubscribe();
                _yAxisRelay = null;
            }

            _xAxis = xAxis;
            _yAxis = yAxis;
            // Only value conversion and actual range limit changes are relayed to the strategy.
            const AxisEventTypes events = AxisEventTypes.ValueConversion | AxisEventTypes.ActualRangeLimitsChanged;
            if (_xAxis != null)
            {
                _xAxisRelay = new AxisEventRelay(_xAxis, events);
                // The lambda reads _filterStrategy when the event fires. A strategy set later
                // therefore gets the events too, and nothing is called while it is null.
                _xAxisRelay.AxisEvent += (sender, e) => _filterStrategy.IfNotNull(s => s.OnXAxisEvent(_xAxis, e.AxisEvent));
            }
            if (_yAxis != null)
            {
                _yAxisRelay = new AxisEventRelay(_yAxis, events);
                _yAxisRelay.AxisEvent += (sender, e) => _filterStrategy.IfNotNull(s => s.OnYAxisEvent(_yAxis, e.AxisEvent));
            }
            // The strategy is re-initialised with the new axes, and listeners are told to reread
            // every point.
            InitStrategy();
            RaiseReset();
        }

        private void InitStrategy()
        {
            if (_filterStrategy != null && _originalDataSeries != null)
            {
                _filterStrategy.Init(_xAxis, _yAxis, _originalDataSeries);
            }
        }

        private void OriginalDataSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_filterStrategy != null)
            {
                // The strategy raises its own change when its points change.
                _filterStrategy.OnOriginalCollectionChanged(_originalDataSeries, e);
            }
            else
            {
                // Without a strategy, this series shows the original's points unchanged, so any
                // change there becomes a Reset here.
                RaiseReset();
            }
        }

        private void FilterStrategy_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseReset();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Every change is reported as Reset, never as an item change, so listeners must enumerate
        /// the series again.
        /// </summary>
        private void RaiseReset()
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private bool IsFiltered
        {
            // Until the strategy reports IsInitialised, enumeration and search fall back to the
            // original's points, unfiltered.
            get { return _filterStrategy != null && _originalDataSeries != null && _filterStrategy.IsInitialised; }
        }

        public IEnumerator GetEnumerator()
        {
            if (IsFiltered)
            {
                return _filterStrategy.GetEnumerator();
            }
            // With no usable strategy and no original series, the series enumerates as empty.
            return _originalDataSeries != null ? _originalDataSeries.GetEnumerator() : new EmptyEnumerator();
        }

        public ISearchableSeries GetSearchableSeries()
        {
            return GetSearchableSeries(DataPointComparison.CompareByXThenY());
        }

        public ISearchableSeries GetSearchableSeries(Comparison<IDataPoint> comparisonMethod)
        {
            // The strategy's searchable series is re-sorted with the requested comparison. If the
            // strategy gives null, a sorted copy is built from this series' own enumeration,
            // keeping only the items that are IDataPoints.
            ISearchableSeries searchable = IsFiltered ? _filterStrategy.GetSearchableSeries() : null;
            if (searchable != null)
            {
                searchable.Comparison = comparisonMethod;
                searchable.Sort();
                return searchable;
            }
            return new SearchableSeries(this.OfType<IDataPoint>(), comparisonMethod);
        }
    }
}
