using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Dalravia.Charts
{
    /// <summary>
    /// Keeps the points (in X order) that lie within the X axis' range, plus the nearest one
    /// outside on each side so that a line runs on to the edge. With RecomputeBoundsOnZoom the
    /// window follows the zoomed part of the range (the fraction Offset to Offset + Scale).
    /// Without an axis range all points are kept. A change is raised only when the window moves.
    /// </summary>
    public class WindowedFilterStrategy : RandomAccessFilterStrategyBase
    {
        private IAxis _xAxis;
        private Zoom _zoom;
        private IDataSeries _original;
        private List<IDataPoint> _sorted = new List<IDataPoint>();
        private List<IDataPoint> _points = new List<IDataPoint>();
        private int _first = -1;
        private int _last = -1;
        private bool _isInitialised;

        public bool RecomputeBoundsOnZoom { get; set; }

        public override bool IsInitialised
        {
            get { return _isInitialised; }
        }

        public override void Init(IAxis xAxis, IAxis yAxis, IDataSeries initialData)
        {
            if (_zoom != null)
            {
                _zoom.PropertyChanged -= Zoom_PropertyChanged;
            }
            _xAxis = xAxis;
            _zoom = xAxis != null ? xAxis.Zoom : null;
            if (_zoom != null)
            {
                _zoom.PropertyChanged += Zoom_PropertyChanged;
            }
            _original = initialData;
            _isInitialised = initialData != null;
            Sort();
            Recompute(true);
        }

        public override void OnOriginalCollectionChanged(IDataSeries sender, NotifyCollectionChangedEventArgs e)
        {
            _original = sender;
            Sort();
            Recompute(true);
        }

        public override void OnXAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
            Recompute(false);
        }

        public override void OnYAxisEvent(IAxis sender, AxisEventTypes eventType)
        {
        }

        private void Zoom_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (RecomputeBoundsOnZoom)
            {
                Recompute(false);
            }
        }

        private void Sort()
        {
            _sorted = _original != null
                ? _original.GetSearchableSeries(Primitives.DataPointComparison.CompareByXThenY()).OfType<IDataPoint>().ToList()
                : new List<IDataPoint>();
        }

        private void Recompute(bool force)
        {
            int first = 0;
            int last = _sorted.Count - 1;

            IRange range = _xAxis != null ? _xAxis.ActualRange : null;
            if (range != null && range.IsValid && _sorted.Count > 0)
            {
                double min = range.Minimum.ToAxisNumber();
                double max = range.Maximum.ToAxisNumber();
                double low = min;
                double high = max;
                if (RecomputeBoundsOnZoom && _zoom != null)
                {
                    low = min + _zoom.Offset * (max - min);
                    high = low + _zoom.Scale * (max - min);
                }
                // The last point below the window and the first point above it are the
                // neighbours kept.
                first = Math.Max(0, IndexOfFirstAbove(low, true) - 1);
                last = Math.Min(_sorted.Count - 1, IndexOfFirstAbove(high, false));
            }

            if (!force && first == _first && last == _last)
            {
                return;
            }
            _first = first;
            _last = last;
            _points = last >= first ? _sorted.GetRange(first, last - first + 1) : new List<IDataPoint>();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Index of the first point whose X is above the value, or at it when inclusive (the count
        /// if there is none).
        /// </summary>
        private int IndexOfFirstAbove(double value, bool inclusive)
        {
            int low = 0;
            int high = _sorted.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                double x = _sorted[middle].X.ToAxisNumber();
                if (inclusive ? x < value : x <= value)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }
            return low;
        }

        public override IEnumerator GetEnumerator()
        {
            return _points.GetEnumerator();
        }

        public override int Count
        {
            get { return _points.Count; }
        }

        public override object this[int index]
        {
            get { return _points[index]; }
            set { throw new NotSupportedException(); }
        }
    }
}
