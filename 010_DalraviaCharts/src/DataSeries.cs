/*
 * Keeps typed points in an ObservableCollection, so adding or removing a point raises
 * CollectionChanged, and builds a searchable view of its current points on request, comparing by X
 * then Y unless another comparison is given.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// A series of points added one by one.
    /// </summary>
    public class DataSeries<TX, TY> : ObservableCollection<DataPoint<TX, TY>>, IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        public string Title { get; set; }

        public ISearchableSeries GetSearchableSeries()
        {
            return GetSearchableSeries(DataPointComparison.CompareByXThenY());
        }

        public ISearchableSeries GetSearchableSeries(Comparison<IDataPoint> comparisonMethod)
        {
            return new SearchableSeries(this.Cast<IDataPoint>(), comparisonMethod);
        }
    }
}
