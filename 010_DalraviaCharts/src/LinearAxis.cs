/*
 * Maps numeric data values to doubles for a linear axis and chooses its tick layout. GrowToSteps
 * widens a data range outward to multiples of the step from GetStep, and GetMajorTickValues lists
 * the multiples of that step that fall inside a range. As a result, a range produced by
 * GrowToSteps starts and ends on a tick.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dalravia.Charts
{
    /// <summary>
    /// Numeric axis with evenly spaced major ticks at "nice" steps (1, 2 or 5 times a power of ten).
    /// </summary>
    public class LinearAxis : AxisBase
    {
        private const int TargetTickCount = 8;

        public override IRange CreateRange()
        {
            return new DoubleRange();
        }

        protected internal override double ToAxisDouble(IComparable dataValue)
        {
            return Convert.ToDouble(dataValue, CultureInfo.InvariantCulture);
        }

        protected override bool IsOfAxisType(IComparable dataValue)
        {
            // Any IConvertible except DateTime, string and bool counts as numeric, so int, decimal
            // and double data all fit this axis.
            return dataValue is IConvertible && !(dataValue is DateTime) && !(dataValue is string) && !(dataValue is bool);
        }

        protected override object ToLabelValue(double axisValue)
        {
            return axisValue;
        }

        protected override IRange GrowToSteps(IRange range)
        {
            double min = ToAxisDouble(range.Minimum);
            double max = ToAxisDouble(range.Maximum);
            // A zero-width range would give a step of zero, so it is padded first: 50..50 becomes
            // 45..55, and 0..0 becomes -1..1.
            if (max == min)
            {
                double pad = min == 0 ? 1.0 : Math.Abs(min) * 0.1;
                min -= pad;
                max += pad;
            }
            double step = GetStep(min, max);
            // Example: 3..97 gives a rough step of 11.75, a nice step of 20, and the range 0..100.
            return new DoubleRange(Math.Floor(min / step) * step, Math.Ceiling(max / step) * step);
        }

        protected override IList<double> GetMajorTickValues(double min, double max)
        {
            var ticks = new List<double>();
            // When max is not above min, or either is NaN, the result is the single tick min.
            if (!(max > min))
            {
                ticks.Add(min);
                return ticks;
            }
            double step = GetStep(min, max);
            // The small tolerance lets the tick at max through when repeated addition lands a hair
            // above it.
            for (double v = Math.Ceiling(min / step) * step; v <= max + step * 1e-9; v += step)
            {
                // Rounding keeps sums of steps such as 0.1 from printing as 0.30000000000000004.
                ticks.Add(Math.Round(v, 10));
            }
            return ticks;
        }

        /// <summary>
        /// The nice step that gives about TargetTickCount ticks: 0..8000 gives 1000, 0..9000 gives 2000.
        /// </summary>
        private static double GetStep(double min, double max)
        {
            double rough = (max - min) / TargetTickCount;
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double fraction = rough / power;
            // Example: 0..7 gives rough 0.875, power 0.1 and fraction 8.75, so nice is 10 and the
            // step is 1.
            double nice = fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10;
            return nice * power;
        }
    }
}
