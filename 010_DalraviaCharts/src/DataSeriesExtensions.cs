/*
 * Helpers that walk a data series without assuming it is a list: counting it, finding positions in
 * it, and turning point values into numbers along an axis.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalravia.Charts
{
    internal static class DataSeriesExtensions
    {
        internal static int Count(this IDataSeries series)
        {
            var collection = series as ICollection;
            if (collection != null)
            {
                // An ICollection gives its count directly; any other series is enumerated once,
                // point by point.
                return collection.Count;
            }
            int count = 0;
            foreach (object item in series)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Position of the point (by reference) in the series, or -1.
        /// </summary>
        internal static int IndexOfDataPoint(this IDataSeries series, IDataPoint dataPoint)
        {
            int index = 0;
            foreach (object item in series)
            {
                // Reference equality means two distinct points with the same X and Y are not
                // confused; the position of this exact object is returned.
                if (ReferenceEquals(item, dataPoint))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        internal static int IndexOf<T>(this IEnumerable<T> source, T value)
        {
            int index = 0;
            // Unlike IndexOfDataPoint, this uses value equality through the default comparer.
            var comparer = EqualityComparer<T>.Default;
            foreach (T item in source)
            {
                if (comparer.Equals(item, value))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// A value as a number along an axis: numbers as they are, dates as ticks, NaN otherwise.
        /// </summary>
        internal static double ToAxisNumber(this IComparable value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).Ticks;
            }
            // Strings and bools are excluded even though both are IConvertible, so they give NaN
            // rather than a parsed number or 0 and 1. An int 3 gives 3.0, a DateTime its tick
            // count.
            if (value is IConvertible && !(value is string) && !(value is bool))
            {
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return double.NaN;
        }
    }
}
