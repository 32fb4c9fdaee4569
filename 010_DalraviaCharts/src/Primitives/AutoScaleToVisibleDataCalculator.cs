using System;
using System.Collections.Generic;

using System.Windows;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Fits one axis range to the data points that lie inside every limiting X, Y and Z range, so
    /// the scaled axis covers only visible data.
    /// </summary>
    internal class AutoScaleToVisibleDataCalculator
    {
        private IRange _rangeToScale;
        private AxisDirection _rangeDirection;
        private IRangeProvider _axisToScale;

        public IEnumerable<IRange> XRangesToLimitBy { get; set; }

        public IEnumerable<IRange> YRangesToLimitBy { get; set; }

        public IEnumerable<IRange> ZRangesToLimitBy { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoScaleToVisibleDataCalculator"/> class.
        /// </summary>
        /// <param name="xRangesToLimitBy">The x ranges to limit by.</param>
        /// <param name="yRangesToLimitBy">The y ranges to limit by.</param>
        /// <param name="zRangesToLimitBy">The z ranges to limit by.</param>
        public AutoScaleToVisibleDataCalculator(IEnumerable<IRange> xRangesToLimitBy, IEnumerable<IRange> yRangesToLimitBy, 
            IEnumerable<IRange> zRangesToLimitBy)
        {
            this.XRangesToLimitBy = xRangesToLimitBy;
            this.YRangesToLimitBy = yRangesToLimitBy;
            this.ZRangesToLimitBy = zRangesToLimitBy;
        }

        /// <summary>
        /// Scales the range to visible data.
        /// </summary>
        /// <param name="rangeToScale">The range to scale.</param>
        /// <param name="rangeDirection">The range direction.</param>
        /// <param name="axisToScale">The axis to scale.</param>
        /// <param name="dataSeries">The data series.</param>
        public void ScaleRangeToVisibleData(ref IRange rangeToScale, AxisDirection rangeDirection, 
            IRangeProvider axisToScale, IEnumerable<IDataPoint> dataSeries)
        {
            if (dataSeries == null || axisToScale == null)
            {
                return;
            }

            _rangeDirection = rangeDirection;
            _rangeToScale = rangeToScale;
            // Only the first provider given is kept; later calls reuse it even when a different
            // axis is passed.
            _axisToScale = _axisToScale ?? axisToScale;

            // Each point grows the range only when it lies inside every limiting range that can be
            // compared with it.
            foreach (IDataPoint item in dataSeries)
            {
                ScaleRangeToVisibleDataPoint(item);
            }

            // The range is written back through the ref parameter; it stays null when no point was
            // visible and none was given.
            rangeToScale = _rangeToScale;
        }

        private void ScaleRangeToVisibleDataPoint(IDataPoint dataPoint)
        {
            // Stays null while no range could be compared; one range that leaves the point out
            // makes it false for good.
            bool? visible = null;
            IterateOverLimitingRangesAndAdjustRange(XRangesToLimitBy, dataPoint, AxisDirection.X, ref visible);
            IterateOverLimitingRangesAndAdjustRange(YRangesToLimitBy, dataPoint, AxisDirection.Y, ref visible);
            IterateOverLimitingRangesAndAdjustRange(ZRangesToLimitBy, dataPoint, AxisDirection.Z, ref visible);

            if (visible == true)
            {
                IComparable valueMinimumToSet;
                IComparable valueMaximumToSet;

                //Get the minimum and maximum value of the datapoint in the direction of the axis to scale
                GetMaximumMinimumOfDataPointInDirection(dataPoint, _rangeDirection, out valueMinimumToSet, out valueMaximumToSet);

                // The first visible point sets both ends; later points only widen the range.
                if (_rangeToScale == null)
                {
                    _rangeToScale = _axisToScale.CreateRange();
                    _rangeToScale.Minimum = valueMinimumToSet;
                    _rangeToScale.Maximum = valueMaximumToSet;
                }
                else
                {
                    _rangeToScale.Grow(valueMinimumToSet);
                    _rangeToScale.Grow(valueMaximumToSet);
                }
            }
        }

        private void IterateOverLimitingRangesAndAdjustRange(IEnumerable<IRange> rangesToLimitBy, 
            IDataPoint dataPoint, AxisDirection axisDirection, ref bool? visible)
        {
            // A null collection for an axis adds no limit on that axis.
            if (rangesToLimitBy != null)
            {
                foreach (IRange range in rangesToLimitBy)
                {
                    try
                    {
                        // A null entry in a limiting collection is skipped.
                        if (range != null)
                        {
                            IComparable valueMinimum;
                            IComparable valueMaximum;

                            //Get the minimum and maximum value of the datapoint in the direction of this axis
                            GetMaximumMinimumOfDataPointInDirection(dataPoint, axisDirection, out valueMinimum, out valueMaximum);

                            //Check whether the values lie inside the limiting range
                            CompareDataPointValueSetRange(valueMinimum, valueMaximum, range, ref visible);
                        }
                    }
                    catch (ArgumentException)
                    {
                        //The objects are not comparable so ignore this range
                    }
                }
            }
        }

        /// <summary>
        /// X and Z are single values, so min and max are the same; Y uses the point's own minimum
        /// and maximum, which covers points that span a band.
        /// </summary>
        private static void GetMaximumMinimumOfDataPointInDirection(IDataPoint dataPoint, AxisDirection axisDirection, out IComparable minValue, out IComparable maxValue)
        {
            switch (axisDirection)
            {
                case AxisDirection.X:
                    minValue = dataPoint.X;
                    maxValue = dataPoint.X;
                    break;
                case AxisDirection.Y:
                    minValue = dataPoint.YValueMinimum;
                    maxValue = dataPoint.YValueMaximum;
                    break;
                case AxisDirection.Z:
                    IDataPoint3D dataPoint3D = dataPoint as IDataPoint3D;
                    if (dataPoint3D != null)
                    {
                        minValue = dataPoint3D.Z;
                        maxValue = dataPoint3D.Z;
                    }
                    else
                    {
                        // A 2D point has no Z, so both values come back null.
                        minValue = null;
                        maxValue = null;
                    }
                    break;
                default:
                    minValue = null;
                    maxValue = null;
                    break;
            }
        }

        /// <summary>
        /// Sets visible to whether the point's values on the limiting axis fall inside the range,
        /// bounds included, unless an earlier range already left the point out.
        /// </summary>
        private void CompareDataPointValueSetRange(IComparable dataPointValueMinimumToCompare, IComparable dataPointValueMaximumToCompare,
            IRange axisRange, ref bool? visible)
        {
            // We only want to limit to visible data in Data space
            if (AreTypesComparable(dataPointValueMinimumToCompare, axisRange.Minimum) && 
                AreTypesComparable(dataPointValueMaximumToCompare, axisRange.Maximum) &&
                visible != false)
            {
                visible = dataPointValueMinimumToCompare.CompareTo(axisRange.Minimum) >= 0 &&
                    dataPointValueMaximumToCompare.CompareTo(axisRange.Maximum) <= 0;
            }
        }

        /// <summary>
        /// Only numeric versus non-numeric is checked; two values that differ in type and pass this
        /// check may still throw ArgumentException in CompareTo, which the caller catches.
        /// </summary>
        private bool AreTypesComparable(IComparable a, IComparable b)
        {
            // A null value (such as the Z of a 2D point) or range bound cannot be compared.
            if (a == null || b == null)
            {
                return false;
            }

            Type typeA = a.GetType();
            Type typeB = b.GetType();

            if (typeA.IsNumeric() != typeB.IsNumeric())
            {
                return false;
            }

            return true;
        }
    }
}
