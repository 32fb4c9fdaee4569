/*
 * Pairs a data point with its render position and its distance from a target, and orders instances
 * by that distance so the nearest sorts first.
 */
using System;
using System.Windows;

namespace Dalravia.Charts.Primitives
{
    class DataPointInformation : IComparable
    {
        internal IDataPoint DataPoint { get; set; }

        internal double XRenderPosition { get; set; }
        internal double YRenderPosition { get; set; }

        internal double DistanceFromTarget { get; set; }

        public int CompareTo(object obj)
        {
            return DistanceFromTarget.CompareTo((obj as DataPointInformation).DistanceFromTarget);
        }
    }
}
