/*
 * Maps double data values onto a full circle for a radial axis and picks its tick intervals.
 * ComputeActualIntervalInternal divides the actual range by the candidate divisor whose quotient
 * has the fewest decimals. GetMajorTickValues and GetMinorTickValues then step from an aligned
 * start up to the maximum, and the minor list leaves out values already in the major list.
 * RemoveNoiseFromDouble rounds each step to keep floating-point drift out of the tick values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
namespace Dalravia.Charts
{
    /// <summary>
    /// Represents an axis with a double range
    /// </summary>
    public class RadialLinearAxis : RadialAxisBase<double>
    {
        /// <summary>
        /// RemoveNoiseFromDouble compares the absolute base-10 logarithm of a value against this to
        /// choose between a decimal round trip and a string round trip.
        /// </summary>
        private const double LowestValueWhereLogarithmicCalculationIsAccurate = 27;
        /// <summary>
        /// Initializes a new instance of the RadialLinearAxis class.
        /// </summary>
        public RadialLinearAxis()
        {
            DefaultStyleKey = typeof(RadialLinearAxis);
        }

        /// <summary>
        /// Creates the range of this axis
        /// </summary>
        /// <returns>The range of this axis</returns>
        public override IRange CreateRange()
        {
            return new DoubleRange();
        }

        public override double GetDataValueAsAngle(IComparable dataValue)
        {
            // For example, with a range of 0 to 200, the value 50 gives a ratio of 0.25 and an
            // angle of 90 degrees.
            return 360 * GetDataValueAsRatio(dataValue);
        }

        public override double GetDataValueAsRatio(IComparable dataValue)
        {
            // The ratio is not clamped, so values outside the range give ratios below 0 or above
            // 1.
            if (ActualRange != null)
                return (Convert.ToDouble(dataValue) - ActualRange.Minimum) / (ActualRange.Maximum - ActualRange.Minimum);
            else
                return 0;
        }

        public override IList<IComparable> GetMajorTickValues()
        {
            return GetTickValuesSeparatedByInterval(ActualMajorTickInterval, new List<IComparable>());
        }

        public override IList<IComparable> GetMinorTickValues()
        {
            return GetTickValuesSeparatedByInterval(ActualMinorTickInterval, GetMajorTickValues());
        }

        protected override bool ComputeActualIntervalInternal()
        {
            if (ActualRange == null)
                return false;

            // These are kept so the method can report whether either interval changed.
            double oldMajorTickInterval = ActualMajorTickInterval;
            double oldMinorTickInterval = ActualMinorTickInterval;

            base.ComputeActualIntervalInternal();

            double[] order;
            if (Orientation == TickOrientation.Normal)
                order = new double[] { 8.0, 6.0, 5.0, 4.0, 3.0 };
            else
                order = new double[] { 5.0, 4.0, 3.0 };

            double intervalLength = ActualRange.Maximum - ActualRange.Minimum;
            // OrderBy is stable, so ties go to the earlier, larger divisor. For a range of 0 to
            // 100 under Normal orientation, 100/8 = 12.5 has 1 decimal and 100/5 = 20 has 0, so 5
            // is chosen, giving a major interval of 20 and a minor interval of 10.
            double chosenOrder = order.OrderBy(x => GetNumberOfDecimals(intervalLength / x)).First();

            // An interval set explicitly to a nonzero value keeps whatever the base computation
            // produced.
            if (MajorTickInterval == 0)
                ActualMajorTickInterval = intervalLength / chosenOrder;
            if (MinorTickInterval == 0)
                ActualMinorTickInterval = ActualMajorTickInterval / 2;

            return !(oldMajorTickInterval == ActualMajorTickInterval && oldMinorTickInterval == ActualMinorTickInterval);
        }

        internal static int GetNumberOfDecimals(double number)
        {
            // N15 gives exactly 15 decimals, and trailing zeros are then skipped backwards. For
            // example, 12.5 gives "12.500000000000000", which counts as 1.
            string numberStr = string.Format("{0:N15}", number);
            string[] numberSplitByDecimalPoint = numberStr.Split(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray().First());

            if (numberSplitByDecimalPoint.Length > 1)
            {
                string decimalNumbers = numberSplitByDecimalPoint[1];
                for (int i = decimalNumbers.Length - 1; i >= 0; i--)
                {
                    if (decimalNumbers[i] != '0')
                        return i + 1;
                }
            }
            return 0;
        }

        private IList<IComparable> GetTickValuesSeparatedByInterval(double interval, IList<IComparable> valuesToOmit)
        {
            List<IComparable> tickValues = new List<IComparable>();
            if (ActualRange == null)
                return tickValues;

            // Minor ticks also start from a multiple of the major interval, so they line up with
            // the major ticks.
            double iterator = AlignToInterval(ActualRange.Minimum, ActualMajorTickInterval);
            double previousIterator = double.NaN; //Not a number. Used to prevent infinite loops.
            // The loop stops if adding the interval no longer changes the value, for example when
            // the interval is 0.
            while (iterator <= ActualRange.Maximum && iterator != previousIterator)
            {
                if (!valuesToOmit.Contains(iterator))
                    tickValues.Add(iterator);
                previousIterator = iterator;
                // Rounding after each addition keeps sums like 0.1 + 0.2 equal to the major
                // values, so the Contains check can match them.
                iterator = RemoveNoiseFromDouble(iterator + interval);
            }

            return tickValues;
        }

        private static double AlignToInterval(double value, double interval)
        {
            return RemoveNoiseFromDouble(RemoveNoiseFromDouble(Math.Ceiling(value / interval)) * interval);
        }

        internal static double RemoveNoiseFromDouble(double value)
        {
            if (double.IsNaN(value))
                return value;
            // Zero is caught first because the logarithm of 0 is negative infinity.
            if (value == 0 || Math.Abs(Math.Log10(Math.Abs(value))) < LowestValueWhereLogarithmicCalculationIsAccurate)
                return (double)(decimal)value;
            return double.Parse(value.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
    }
}
