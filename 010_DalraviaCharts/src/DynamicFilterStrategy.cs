/*
 * Wraps a set of filter strategies and forwards to whichever one fits the X axis' current zoom
 * scale, passing its collection changes on as its own. Init stores the axes and original data and
 * subscribes to the X axis' Zoom; zoom changes, X axis events and edits to FilterStrategies all
 * rerun Select, which initialises a newly chosen strategy with the stored axes and data and raises
 * a Reset. Enumeration, counting and search go through the active strategy, or through the
 * original series when none is active. Init must run with data before any strategy is chosen.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Uses one of its FilterStrategies at a time, chosen by the X axis' zoom scale: the one with
    /// the largest ZoomScale not above the current scale (the smallest one when the scale is below
    /// them all). Zooming in thus moves to finer strategies. Without strategies the original
    /// points are shown.
    /// </summary>
    public class DynamicFilterStrategy : RandomAccessFilterStrategyBase
    {
        private IAxis _xAxis;
        private IAxis _yAxis;
        private IDataSeries _original;
        private Zoom _zoom;
        /// <summary>
        /// The strategy in use; null means the original points are passed through.
        /// </summary>
        private IFilterStrategy _active;
        private bool _isInitialised;

        public DynamicFilterStrategy()
        {
            FilterStrategies = new ObservableCollection<FilterStrategyZoomScale>();
            // Edits to the list force a new choice and a new Init, even when the chosen strategy
            // stays the same.
            FilterStrategies.CollectionChanged += (sender, e) => Select(true);
        }

        public ObservableCollection<FilterStrategyZoomScale> FilterStrategies { get; private set; }

        public override bool IsInitialised
        {
            // False until Init got data, and also while the active strategy is not itself
            // initialised.
            get { return _isInitialised && (_active == null || _active.IsInitialised); }
        }

        public override void Init(IAxis xAxis, IAxis yAxis, IDataSeries initialData)
        {
            if (_zoom != null)
            {
                // The previous axis' Zoom is unhooked so its changes no longer reach this filter.
                _zoom.PropertyChanged -= Zoom_PropertyChanged;
            }
            _xAxis = xAxis;
            _yAxis = yAxis;
            _original = initialData;
            _zoom = xAxis != null ? xAxis.Zoom : null;
            if (_zoom != null)
            {
                _zoom.PropertyChanged += Zoom_PropertyChanged;
            }
            // Null data leaves the filter uninitialised, and Select then does nothing.
            _isInitialised = initialData != null;
            Select(true);
        }

        public override void OnOriginalCollectionChanged(IDataSeries sender, NotifyCollectionChangedEventArgs e)
        {
            _original = sender;
            if (_active != null)
            {
                _active.OnOriginalCollectionChanged(sender, e);
            }
            else
            {
                // With no active strategy the original is shown directly, so any change to it is
                // raised as a Reset.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public override void OnXAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
            if (_active != null)
            {
                _active.OnXAxisEvent(sender, eventType);
            }
            // After forwarding, the choice is checked again; it only switches when the zoom scale
            // now selects another strategy.
            Select(false);
        }

        public override void OnYAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
            if (_active != null)
            {
                _active.OnYAxisEvent(sender, eventType);
            }
        }

        private void Zoom_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Select(false);
        }

        /// <summary>
        /// Picks the strategy for the current zoom; a newly picked one (or each one when forced) is
        /// initialised with the axes and data, and the change is raised.
        /// </summary>
        private void Select(bool force)
        {
            if (!_isInitialised)
            {
                return;
            }
            double scale = _zoom != null ? _zoom.Scale : 1.0;
            // Strategies at scales 1, 4 and 16 with a scale of 5 give the one at 4; a scale of 0.5
            // is below them all, so the fallback takes the one at 1. Entries without a
            // FilterStrategy are ignored in both searches.
            FilterStrategyZoomScale chosen = FilterStrategies
                .Where(f => f.FilterStrategy != null && f.ZoomScale <= scale)
                .OrderByDescending(f => f.ZoomScale)
                .FirstOrDefault()
                ?? FilterStrategies.Where(f => f.FilterStrategy != null).OrderBy(f => f.ZoomScale).FirstOrDefault();
            IFilterStrategy strategy = chosen != null ? chosen.FilterStrategy : null;

            // Unforced calls stop here while the same strategy is still chosen, so zooming within
            // one band causes no re-initialisation or Reset.
            if (!force && strategy == _active)
            {
                return;
            }
            if (_active != null)
            {
                // The previous strategy is unhooked first, so its later changes are no longer
                // forwarded.
                _active.CollectionChanged -= Active_CollectionChanged;
            }
            _active = strategy;
            if (_active != null)
            {
                _active.Init(_xAxis, _yAxis, _original);
                _active.CollectionChanged += Active_CollectionChanged;
            }
            // Raised even when no strategy is chosen, so consumers reread from the original
            // points.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Active_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged(e);
        }

        public override ISearchableSeries GetSearchableSeries()
        {
            // Without an active strategy there is nothing to search, even though the original
            // points are enumerated.
            return _active != null ? _active.GetSearchableSeries() : null;
        }

        public override IEnumerator GetEnumerator()
        {
            if (_active != null)
            {
                return _active.GetEnumerator();
            }
            return _original != null ? _original.GetEnumerator() : new EmptyEnumerator();
        }

        public override int Count
        {
            // Count walks the whole sequence and the indexer walks up to the index, so both take
            // time that grows with the number of points.
            get { return this.Cast<object>().Count(); }
        }

        public override object this[int index]
        {
            get { return this.Cast<object>().ElementAt(index); }
            set { throw new NotSupportedException(); }
        }
    }
}
