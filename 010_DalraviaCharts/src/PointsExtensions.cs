/*
 * Builds a new observable DataPoint from a data point's X and Y values.
 */
using System;

namespace Dalravia.Charts
{
    internal static class PointsExtensions
    {
        internal static IObservableDataPoint ObservableClone(this IDataPoint dataPoint)
        {
            return new DataPoint<IComparable, IComparable>(dataPoint.X, dataPoint.Y);
        }
    }
}
