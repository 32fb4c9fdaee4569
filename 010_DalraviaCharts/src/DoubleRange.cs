using System;

namespace Dalravia.Charts
{
    /// <summary>
    /// Represents a range of double values. Defines a minimum and maximum value.
    /// </summary>
    public class DoubleRange : RangeBase<double>
    {
        /// <summary>
        /// Initialises a default instance of the DoubleRange class. 
        /// </summary>
        public DoubleRange()
            : base()
        {
        }

        /// <summary>
        /// Initialises an instance of the DoubleRange class with the given minimium and maximum values. 
        /// </summary>
        public DoubleRange(double min, double max)
            : base(min, max)
        {
        }

        /// <summary>
        /// Grow's the minimum and/or maximum values by a factor of the current Range.
        /// </summary>
        public override void GrowByFactor(double factor, bool growMinimum, bool growMaximum)
        {
            // Abs keeps growth outward even if Maximum is below Minimum. Example: range 2 to 10,
            // factor 0.1 gives growBy 0.8, so 1.2 to 10.8. Both sides use the span measured before
            // either changes.
            double growBy = Math.Abs(this.Maximum - this.Minimum) * factor;

            // assumes Range is valid
            if (growMaximum)
            {
                Maximum = Maximum + growBy;
            }
            if (growMinimum)
            {
                Minimum = Minimum - growBy;
            }
        }

        /// <summary>
        /// Returns true if the given range intersects with the current range.
        /// </summary>
        public bool IntersectsWith(DoubleRange range)
        {
            // Any NaN bound or a null range counts as no overlap.
            if (range == null || !IsValid || !range.IsValid)
            {
                return false;
            }

            // compare both ways for completeness
            var compareLeftToRight =
                new Func<DoubleRange, DoubleRange, bool>(
                    (leftRange, rightRange) =>
                    ((Compare(rightRange.Minimum, leftRange.Maximum) <= 0 &&
                      Compare(rightRange.Minimum, leftRange.Minimum) >= 0) ||
                     (Compare(leftRange.Minimum, rightRange.Maximum) <= 0 &&
                      (Compare(leftRange.Minimum, rightRange.Minimum) >= 0))));

            // Checked both ways so the result does not depend on argument order; touching
            // endpoints count as intersecting.
            return compareLeftToRight(this, range) || compareLeftToRight(range, this);
        }

        /// <summary>
        /// Checks whether a given value is valid for this range. 
        /// </summary>
        /// <returns>
        /// Returns true if <paramref name="value"/> is a valid value; otherwise false.
        /// </returns>
        public override bool IsValueValid(double value)
        {
            // NaN is the only rejected value; infinities pass.
            return !(double.IsNaN(value));
        }

        /// <summary>
        /// Null-tolerant comparison where null sorts below any non-null value and two nulls are
        /// equal.
        /// </summary>
        private static int Compare(IComparable left, IComparable right)
        {
            if (left == null && right == null)
            {
                // they're both null...
                return 0;
            }

            if (left == null && right != null)
            {
                // left < right
                return -1;
            }

            if (left != null && right == null)
            {
                // right < left
                return 1;
            }

            // Boxed doubles compare numerically here.
            return left.CompareTo(right);
        }
    }
}
