using System;
using System.Linq;
using Dalravia.Charts.Primitives;
using Dalravia.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Collections;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// A class for providing methods to search a collection for data points
    /// </summary>
    public class DataPointCollectionSearch
    {
        /// <summary>
        /// A function for comparing the values that are part of type IDataPoint.
        /// This must conform to the declaration of a function that returns 0 if the first argument is equal to the second,
        /// less than 0 if the first argument is smaller than the second, and greater than 0 if the first argument is greater
        /// than the second
        /// </summary>
        public Comparison<IDataPoint> Comparison { get; set; }

        /// <summary>
        /// Returns an enumerable containing all the elements in the collection that equal to the itemValue
        /// </summary>
        public IEnumerable GetItemsOfValue(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();
            int rangeBegin = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            // Points equal to itemValue sit together in a sorted collection, so the scan stops at
            // the first mismatch. Counting and searching run on the first enumeration, not when
            // the method is called.
            for (int currentIndex = rangeBegin; currentIndex < length; ++currentIndex)
            {
                IDataPoint current = collection.ElementAt(currentIndex);
                if (Comparison(itemValue, current) == 0)
                {
                    yield return current;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns an enumerable containing all the elements after the data point that has the same value as itemValue
        /// </summary>
        public IEnumerable GetItemsAfterValue(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();
            int rangeBegin = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            // When every point is below itemValue, the increment is harmless because the loop
            // already starts at length.
            if (rangeBegin == length || Comparison(itemValue, collection.ElementAt(rangeBegin)) == 0)
                rangeBegin++;
            for (int currentIndex = rangeBegin; currentIndex < length; ++currentIndex)
            {
                IDataPoint current = collection.ElementAt(currentIndex);
                yield return current;
            }
        }

        /// <summary>
        /// Returns an enumerable contaning all the elements before the item that has the same value as itemValue
        /// </summary>
        public IEnumerable GetItemsBeforeValue(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();
            int rangeBegin = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            // These are the points strictly below itemValue, yielded from the nearest one down to
            // index 0.
            for (int currentIndex = rangeBegin - 1; currentIndex >= 0; --currentIndex)
            {
                IDataPoint current = collection.ElementAt(currentIndex);
                yield return current;
            }
        }

        /// <summary>
        /// Returns an enumerable containing all the elements that are greater than or equal to the data point with the same value as itemValue
        /// </summary>
        public IEnumerable GetItemsAfterValueInclusive(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();
            int rangeBegin = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            for (int currentIndex = rangeBegin; currentIndex < length; ++currentIndex)
            {
                IDataPoint current = collection.ElementAt(currentIndex);
                yield return current;
            }
        }

        /// <summary>
        /// Returns an enumerable contaning all the elements that are smaller or equal in value before the point of a certain value
        /// </summary>
        public IEnumerable GetItemsBeforeValueInclusive(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();
            int rangeBegin = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            // At length every point is below itemValue, and a greater point is excluded, while an
            // equal point is kept. A result of -1 yields nothing.
            if (rangeBegin == length || Comparison(itemValue, collection.ElementAt(rangeBegin)) < 0)
                rangeBegin--;
            for (int currentIndex = rangeBegin; currentIndex >= 0; --currentIndex)
            {
                IDataPoint current = collection.ElementAt(currentIndex);
                yield return current;
            }
        }

        /// <summary>
        /// Returns the item after the first one that has the same value as itemValue
        /// </summary>
        public IDataPoint GetItemAfterValue(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();

            // Past this check some point is above itemValue, so index is below length. When found
            // equals itemValue, index + 1 is still in range.
            if (length == 0 || Comparison(itemValue, collection.ElementAt(length - 1)) >= 0)
                return null;

            int index = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            IDataPoint found = collection.ElementAt(index);
            if (Comparison(itemValue, found) == 0)
            {
                return collection.ElementAt(index + 1);
            }

            //return the item found no whether indentical 
            return found;
        }

        /// <summary>
        /// Returns the item before the first one that has the same value as itemValue
        /// </summary>
        public IDataPoint GetItemBeforeValue(IEnumerable<IDataPoint> collection, IDataPoint itemValue)
        {
            int length = collection.Count();
            // With the first point below itemValue, the lower bound is at least 1. So index - 1 is
            // valid and is the last point below itemValue.
            if (length == 0 || Comparison(itemValue, collection.ElementAt(0)) <= 0)
                return null;
            int index = IndexOfFirstValueGreaterOrEqual(collection, itemValue, 0, length);
            return collection.ElementAt(index - 1);
        }

        /// <summary>
        /// Performs a binary search to find the index of the first element in the collection
        /// that has the same or greater value than itemValue. If every element in the collection
        /// is lesser than itemValue, it returns the size of the collection. Takes as input the
        /// range that it will perform the search in and needs then to be called with this range
        /// being the whole collection
        /// </summary>
        public int IndexOfFirstValueGreaterOrEqual(IEnumerable<IDataPoint> collection, IDataPoint itemValue, int start, int end)
        {
            // An empty range is the answer: the first index whose point is not below itemValue.
            // The search relies on the collection being sorted ascending under Comparison.
            if (start == end)
                return start;

            // Rounding up keeps middle above start, so both recursive ranges shrink. For example,
            // start 0 and end 5 give middle 3, which tests element 2.
            int middle = (start + end + 1) / 2;

            // If itemValue is above element middle - 1, the answer lies at middle or later.
            // Otherwise it is at most middle - 1, which the lower range returns once it empties.
            if (Comparison(itemValue, collection.ElementAt(middle - 1)) > 0)
                return IndexOfFirstValueGreaterOrEqual(collection, itemValue, middle, end);
            return IndexOfFirstValueGreaterOrEqual(collection, itemValue, start, middle - 1);
        }
    }
}
