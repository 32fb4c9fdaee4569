/*
 * Turns each object of a source collection into a data point by evaluating the X and Y bindings
 * against it, and caches the resulting list until something changes. Setting ItemsSource,
 * XValueBinding or YValueBinding, or a change raised by an observable source, all go through
 * Refresh, which drops the cache and raises a Reset. The next enumeration or GetSearchableSeries
 * call then rebuilds the list through Points and ReadPoints. Consumers are therefore always told
 * of a whole new list, never of a single added or removed point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using Dalravia.Charts.Primitives;
using Dalravia.Charts.Util;

namespace Dalravia.Charts
{
    /// <summary>
    /// A series read from the objects of ItemsSource: each object gives a point whose X and Y are
    /// what XValueBinding and YValueBinding read from it (the object is the point's Model). The
    /// points are read again when a property or the source collection changes.
    /// </summary>
    public class BindableDataSeries : IDataSeries
    {
        private IEnumerable _itemsSource;
        private Binding _xValueBinding;
        private Binding _yValueBinding;
        /// <summary>
        /// Cache of the points read from the source; null means stale, and Points rebuilds it on
        /// the next access.
        /// </summary>
        private List<IDataPoint> _points;

        public BindableDataSeries(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                // The previous collection is unhooked before it is replaced, so changes in a
                // collection no longer in use cannot refresh this series.
                var oldSource = _itemsSource as INotifyCollectionChanged;
                if (oldSource != null)
                {
                    oldSource.CollectionChanged -= ItemsSource_CollectionChanged;
                }
                _itemsSource = value;
                var newSource = _itemsSource as INotifyCollectionChanged;
                if (newSource != null)
                {
                    newSource.CollectionChanged += ItemsSource_CollectionChanged;
                }
                // Runs even when the new source is not observable, so the points are reread once
                // on every assignment.
                Refresh();
            }
        }

        public Binding XValueBinding
        {
            get { return _xValueBinding; }
            set { _xValueBinding = value; Refresh(); }
        }

        public Binding YValueBinding
        {
            get { return _yValueBinding; }
            set { _yValueBinding = value; Refresh(); }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            // Only invalidates; reading waits until the points are asked for, so several property
            // sets in a row cost one read.
            _points = null;
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private List<IDataPoint> Points
        {
            get
            {
                if (_points == null)
                {
                    _points = ReadPoints();
                }
                return _points;
            }
        }

        /// <summary>
        /// No points until the source and both bindings are set.
        /// </summary>
        private List<IDataPoint> ReadPoints()
        {
            var points = new List<IDataPoint>();
            if (_itemsSource == null || _xValueBinding == null || _yValueBinding == null)
            {
                return points;
            }
            var evaluator = new BindingEvaluator();
            foreach (object item in _itemsSource)
            {
                // Values that are not IComparable become null through the as cast, so such an item
                // still yields a point, with a null X or Y, rather than being skipped.
                var x = evaluator.Evaluate(_xValueBinding, item) as IComparable;
                var y = evaluator.Evaluate(_yValueBinding, item) as IComparable;
                // Model keeps the source object, so a point can be traced back to the item it came
                // from.
                points.Add(new DataPoint<IComparable, IComparable>(x, y) { Model = item });
            }
            return points;
        }

        public IEnumerator GetEnumerator()
        {
            return Points.GetEnumerator();
        }

        public ISearchableSeries GetSearchableSeries()
        {
            return GetSearchableSeries(DataPointComparison.CompareByXThenY());
        }

        public ISearchableSeries GetSearchableSeries(Comparison<IDataPoint> comparisonMethod)
        {
            // Built over the list cached at the time of the call; a later Refresh drops the cache
            // reference and does not alter that list.
            return new SearchableSeries(Points, comparisonMethod);
        }
    }
}
