using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Provides methods that allow searching the sorted structure for values.
    /// </summary>
    public interface ISearchableSeries : IEnumerable, ISortable
    {
        /// <summary>
        /// Returns all items from the series that equal the supplied DataPoint.Value
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IEnumerable GetItemsOfValue(IDataPoint itemValue);

        /// <summary>
        /// Returns all items from the series that are greater than the supplied DataPoint.Value
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IEnumerable GetItemsAfterValue(IDataPoint itemValue);

        /// <summary>
        /// Returns all items from the series that are less than the supplied DataPoint.Value
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IEnumerable GetItemsBeforeValue(IDataPoint itemValue);

        /// <summary>
        /// Returns all items from the series that are greater than or equal to the supplied DataPoint.Value
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IEnumerable GetItemsAfterValueInclusive(IDataPoint itemValue);

        /// <summary>
        /// Returns all items from the series that are less than or equal to the supplied DataPoint.Value
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IEnumerable GetItemsBeforeValueInclusive(IDataPoint itemValue);

        /// <summary>
        /// Returns the item if it exists in the collection, otherwise the closest item before it in sorted order
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IDataPoint GetItemBeforeValue(IDataPoint itemValue);

        /// <summary>
        /// Returns the item if it exists in the collection, otherwise the closest item after it in sorted order
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        IDataPoint GetItemAfterValue(IDataPoint itemValue);

        /// <summary>
        /// Finds the index to insert an item into the collection to keep it sorted
        /// </summary>
        /// <param name="itemValue">The DataPoint to compare against</param>
        int FindIndexToInsertItem(IDataPoint itemValue);
    }
}
