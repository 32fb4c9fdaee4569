/*
 * Copies the given points into its own list, sorts that list with the current comparison, and
 * answers range and neighbour queries by passing the list to a DataPointCollectionSearch that
 * holds the same comparison. Sort must run again after Comparison changes, because the setter does
 * not reorder the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// A sorted copy of a data series' points, searched through DataPointCollectionSearch.
    /// </summary>
    internal class SearchableSeries : ISearchableSeries
    {
        private readonly List<IDataPoint> _points;
        private readonly DataPointCollectionSearch _search = new DataPointCollectionSearch();

        public SearchableSeries(IEnumerable<IDataPoint> points, Comparison<IDataPoint> comparison)
        {
            _points = points.ToList();
            // A null comparison falls back to ordering by X then Y, so the list is always sorted
            // by some rule.
            Comparison = comparison ?? DataPointComparison.CompareByXThenY();
            Sort();
        }

        public Comparison<IDataPoint> Comparison
        {
            get { return _search.Comparison; }
            set { _search.Comparison = value; }
        }

        public void Sort()
        {
            // OrderBy is a stable sort: points of equal value keep their given order.
            List<IDataPoint> sorted = _points.OrderBy(p => p, Comparer<IDataPoint>.Create(Comparison)).ToList();
            // The same list object is refilled rather than replaced, because the field is
            // readonly.
            _points.Clear();
            _points.AddRange(sorted);
        }

        public IEnumerable GetItemsOfValue(IDataPoint itemValue) { return _search.GetItemsOfValue(_points, itemValue); }
        public IEnumerable GetItemsAfterValue(IDataPoint itemValue) { return _search.GetItemsAfterValue(_points, itemValue); }
        public IEnumerable GetItemsBeforeValue(IDataPoint itemValue) { return _search.GetItemsBeforeValue(_points, itemValue); }
        public IEnumerable GetItemsAfterValueInclusive(IDataPoint itemValue) { return _search.GetItemsAfterValueInclusive(_points, itemValue); }
        public IEnumerable GetItemsBeforeValueInclusive(IDataPoint itemValue) { return _search.GetItemsBeforeValueInclusive(_points, itemValue); }
        public IDataPoint GetItemBeforeValue(IDataPoint itemValue) { return _search.GetItemBeforeValue(_points, itemValue); }
        public IDataPoint GetItemAfterValue(IDataPoint itemValue) { return _search.GetItemAfterValue(_points, itemValue); }

        public int FindIndexToInsertItem(IDataPoint itemValue)
        {
            // Searches the whole list for the first point not below itemValue, which is where
            // inserting it would keep the order.
            return _search.IndexOfFirstValueGreaterOrEqual(_points, itemValue, 0, _points.Count);
        }

        public IEnumerator GetEnumerator()
        {
            return _points.GetEnumerator();
        }
    }
}
