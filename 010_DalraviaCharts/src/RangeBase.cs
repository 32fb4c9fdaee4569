/*
 * Holds a minimum and a maximum of type T, with flags recording whether each end has been set,
 * because a default T such as 0 or DateTime.MinValue cannot mark an unset end. The generic members
 * work with T. The IRange members take and return IComparable, converting input through
 * ConvertValue and returning null for an end that is unset. Every setter raises PropertyChanged.
 * DateTimeRange adds GrowByFactor for date ranges.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Dalravia.Charts
{
    /// <summary>
    /// A range of axis values. It is invalid until both ends are set (by Grow or the constructor)
    /// and the minimum is not above the maximum.
    /// </summary>
    public abstract class RangeBase<T> : IRange<T> where T : IComparable
    {
        private T _minimum;
        private T _maximum;
        private bool _hasMinimum;
        private bool _hasMaximum;

        protected RangeBase()
        {
        }

        protected RangeBase(T min, T max)
        {
            Minimum = min;
            Maximum = max;
        }

        public T Minimum
        {
            get { return _minimum; }
            set { _minimum = value; _hasMinimum = true; OnPropertyChanged("Minimum"); }
        }

        public T Maximum
        {
            get { return _maximum; }
            set { _maximum = value; _hasMaximum = true; OnPropertyChanged("Maximum"); }
        }

        IComparable IRange.Minimum
        {
            // Returning null rather than default(T) tells a caller working through IRange that
            // this end was never set.
            get { return _hasMinimum ? (IComparable)_minimum : null; }
            set { Minimum = ConvertValue(value); }
        }

        IComparable IRange.Maximum
        {
            get { return _hasMaximum ? (IComparable)_maximum : null; }
            set { Maximum = ConvertValue(value); }
        }

        public bool IsValid
        {
            get
            {
                return _hasMinimum && _hasMaximum && IsValueValid(_minimum) && IsValueValid(_maximum)
                    && _minimum.CompareTo(_maximum) <= 0;
            }
        }

        public void Grow(T value)
        {
            // Invalid values, such as null for a reference type, are skipped and leave the range
            // unchanged.
            if (!IsValueValid(value))
            {
                return;
            }
            // The first value sets both ends: Grow(5) on a new range gives 5..5, then Grow(3)
            // gives 3..5 and Grow(9) gives 3..9.
            if (!_hasMinimum || value.CompareTo(_minimum) < 0)
            {
                Minimum = value;
            }
            if (!_hasMaximum || value.CompareTo(_maximum) > 0)
            {
                Maximum = value;
            }
        }

        public void Grow(IComparable value)
        {
            if (value != null)
            {
                Grow(ConvertValue(value));
            }
        }

        public void GrowByRange(IRange range)
        {
            // A range that is not valid adds nothing; a valid one grows this range to cover both
            // of its ends.
            if (range != null && range.IsValid)
            {
                Grow(range.Minimum);
                Grow(range.Maximum);
            }
        }

        public abstract void GrowByFactor(double factor, bool growMinimum, bool growMaximum);

        public virtual bool IsValueValid(T value)
        {
            return value != null;
        }

        public bool IsValueValid(IComparable value)
        {
            if (value == null)
            {
                return false;
            }
            // A value that cannot become T counts as invalid instead of throwing. For a DateTime
            // range, a double fails the conversion and gives false.
            try
            {
                return IsValueValid(ConvertValue(value));
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts a data value of another type (an int for a double range) to T.
        /// </summary>
        protected virtual T ConvertValue(IComparable value)
        {
            if (value is T)
            {
                return (T)value;
            }
            // Example: the int 5 given to a double range becomes 5.0.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class DateTimeRange : RangeBase<DateTime>
    {
        public DateTimeRange()
        {
        }

        public DateTimeRange(DateTime min, DateTime max)
            : base(min, max)
        {
        }

        public override void GrowByFactor(double factor, bool growMinimum, bool growMaximum)
        {
            // The growth is worked out from the span before either end moves, so both ends grow by
            // the same amount: a 10-day range with factor 0.1 grows by one day at each chosen end.
            long growBy = (long)Math.Abs((Maximum - Minimum).Ticks * factor);
            if (growMaximum)
            {
                // The result is clamped to the largest DateTime tick count so the new value stays
                // representable.
                Maximum = new DateTime(Math.Min(DateTime.MaxValue.Ticks, Maximum.Ticks + growBy));
            }
            if (growMinimum)
            {
                // Likewise, the result is clamped at zero ticks, the smallest DateTime.
                Minimum = new DateTime(Math.Max(0, Minimum.Ticks - growBy));
            }
        }
    }
}
