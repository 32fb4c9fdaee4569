/*
 * Maps dates to their tick counts so axis arithmetic runs on doubles, and turns doubles back into
 * dates for labels. Major ticks come from an interval span, the set one or the smallest giving at
 * most ten ticks over the range, by aligning to the calendar boundary at or before the minimum and
 * stepping until the maximum. Span values serve as lengths in seconds: spans of a year or more are
 * stepped in whole years, quarters and months in calendar months, and all others in fixed seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Dalravia.Charts
{
    /// <summary>
    /// Date axis. Major ticks fall on calendar boundaries of MajorTickIntervalType (days at
    /// midnight, weeks on the culture's first day of the week, months on the 1st, ...); when that
    /// is Undefined the smallest span giving at most ten ticks is taken.
    /// </summary>
    public class DateTimeAxis : AxisBase
    {
        private const int MaximumAutoTickCount = 10;
        /// <summary>
        /// Caps the tick loop at this many values, whatever the span and range.
        /// </summary>
        private const int TickLimit = 1000;

        public static readonly DependencyProperty MajorTickIntervalTypeProperty = DependencyProperty.Register("MajorTickIntervalType",
            typeof(DateTimeAxisIntervalSpan), typeof(DateTimeAxis),
            new PropertyMetadata(DateTimeAxisIntervalSpan.Undefined, OnAppearanceChanged));

        public DateTimeAxisIntervalSpan MajorTickIntervalType
        {
            get { return (DateTimeAxisIntervalSpan)GetValue(MajorTickIntervalTypeProperty); }
            set { SetValue(MajorTickIntervalTypeProperty, value); }
        }

        public DateTimeAxis()
        {
            // "d" is the short date pattern, so labels show dates without their time.
            LabelFormatString = "{0:d}";
        }

        public override IRange CreateRange()
        {
            return new DateTimeRange();
        }

        protected internal override double ToAxisDouble(IComparable dataValue)
        {
            // Only DateTime values are accepted; any other value throws on the cast.
            return ((DateTime)dataValue).Ticks;
        }

        protected override bool IsOfAxisType(IComparable dataValue)
        {
            return dataValue is DateTime;
        }

        protected override object ToLabelValue(double axisValue)
        {
            return new DateTime((long)axisValue);
        }

        /// <summary>
        /// A single date gets a day on either side.
        /// </summary>
        protected override IRange GrowToSteps(IRange range)
        {
            var min = (DateTime)range.Minimum;
            var max = (DateTime)range.Maximum;
            // Without this a single date would give a range of zero width; it becomes the day
            // before to the day after.
            if (min == max)
            {
                return new DateTimeRange(min.AddDays(-1), max.AddDays(1));
            }
            return range;
        }

        protected override IList<double> GetMajorTickValues(double min, double max)
        {
            var from = new DateTime((long)min);
            var to = new DateTime((long)max);
            DateTimeAxisIntervalSpan span = MajorTickIntervalType;
            if (span == DateTimeAxisIntervalSpan.Undefined)
            {
                span = ChooseSpan(to - from);
            }

            var ticks = new List<double>();
            DateTime tick = Align(from, span);
            // Align can land before the minimum, so one step moves the first tick inside the
            // range; with Months, a range starting mid-month aligns to the 1st and then steps to
            // the next 1st.
            if (tick < from)
            {
                tick = Step(tick, span);
            }
            while (tick <= to && ticks.Count < TickLimit)
            {
                ticks.Add(tick.Ticks);
                tick = Step(tick, span);
            }
            return ticks;
        }

        private static DateTimeAxisIntervalSpan ChooseSpan(TimeSpan range)
        {
            foreach (DateTimeAxisIntervalSpan span in Enum.GetValues(typeof(DateTimeAxisIntervalSpan))
                .Cast<DateTimeAxisIntervalSpan>().Where(s => s != DateTimeAxisIntervalSpan.Undefined).OrderBy(s => (long)s))
            {
                // Spans are tried from shortest to longest, so the first that fits gives the most
                // ticks within the limit; for a 100-day range Weeks gives about 14.3 and is
                // skipped, while TwoWeeks gives about 7.1.
                if (range.TotalSeconds / (long)span <= MaximumAutoTickCount)
                {
                    return span;
                }
            }
            // Used when no span keeps the count at ten or below.
            return DateTimeAxisIntervalSpan.FiveThousandYears;
        }

        /// <summary>
        /// The calendar boundary at or before the date.
        /// </summary>
        private static DateTime Align(DateTime date, DateTimeAxisIntervalSpan span)
        {
            long seconds = (long)span;
            if (seconds >= (long)DateTimeAxisIntervalSpan.Years)
            {
                int years = (int)(seconds / (long)DateTimeAxisIntervalSpan.Years);
                // Integer division rounds the year down to a multiple of years; Math.Max keeps the
                // result at 1 when rounding would give year 0, which DateTime cannot hold.
                return new DateTime(Math.Max(1, date.Year / years * years), 1, 1);
            }
            if (span == DateTimeAxisIntervalSpan.Quarters)
            {
                // Months 1 to 3 give 1, 4 to 6 give 4, month 8 gives 7.
                return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
            }
            if (span == DateTimeAxisIntervalSpan.Months)
            {
                return new DateTime(date.Year, date.Month, 1);
            }
            if (span == DateTimeAxisIntervalSpan.Weeks || span == DateTimeAxisIntervalSpan.TwoWeeks)
            {
                DayOfWeek first = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                // Days back to the first day of the week: a Wednesday with Monday first gives (3 -
                // 1 + 7) % 7 = 2, a Sunday gives 6. TwoWeeks aligns like Weeks, so its ticks fall
                // on week starts two weeks apart.
                int back = ((int)date.DayOfWeek - (int)first + 7) % 7;
                return date.Date.AddDays(-back);
            }
            long spanTicks = seconds * TimeSpan.TicksPerSecond;
            // Other spans round the tick count down to a multiple of the span, counted from the
            // start of DateTime, so an hour span lands on the whole hour and a day span on
            // midnight.
            return new DateTime(date.Ticks / spanTicks * spanTicks);
        }

        private static DateTime Step(DateTime date, DateTimeAxisIntervalSpan span)
        {
            long seconds = (long)span;
            if (seconds >= (long)DateTimeAxisIntervalSpan.Years)
            {
                int years = (int)(seconds / (long)DateTimeAxisIntervalSpan.Years);
                // Returns MaxValue near the year limit of DateTime instead of letting AddYears
                // throw.
                return date.Year + years > DateTime.MaxValue.Year ? DateTime.MaxValue : date.AddYears(years);
            }
            if (span == DateTimeAxisIntervalSpan.Quarters)
            {
                return date.AddMonths(3);
            }
            if (span == DateTimeAxisIntervalSpan.Months)
            {
                return date.AddMonths(1);
            }
            // Weeks, TwoWeeks and shorter spans are a fixed number of seconds, so adding them
            // keeps the alignment made by Align.
            return date.AddSeconds(seconds);
        }
    }
}
