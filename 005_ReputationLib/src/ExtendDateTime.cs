using System;
using System.Threading;

namespace ReputationLib
{
    /// <summary>
    /// extended date time library
    /// </summary>
    public static class ExtendDateTime
    {
        #region between date function
        /// <summary>
        /// used to lok for date between the from and to date, inclusive (boundries can be excluded)
        /// </summary>
        /// <param name="date"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="inclusive"></param>
        /// <returns></returns>
        public static bool Between ( this DateTime date, DateTime from, DateTime to, bool inclusive )
        {
            // Exclusive mode drops one whole day at each end, e.g. from the 1st to the 5th
            // exclusive matches the 2nd to the 4th.
            if ( inclusive == false )
            {
                from = from.AddDays(1);
                to = to.AddDays(-1);
            }

            return date.Date >= from.Date && date.Date <= to;
        }
        #endregion

        #region week start date
        /// <summary>
        /// Take a date and return the start of a week date for it
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime WeekStartDate(this DateTime date)
        {
            DayOfWeek firstDayOfWeek = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DayOfWeek dayOfWeek = date.DayOfWeek;

            // DayOfWeek counts Sunday as 0, and the wrap keeps the offset in 0..6. For example,
            // with a Monday-first culture and a Sunday date, 0-1=-1 becomes 6, so the week starts
            // six days earlier. The result depends on the calling thread's culture.
            int daysIntoWeek = dayOfWeek - firstDayOfWeek;
            if (daysIntoWeek < 0)
                daysIntoWeek += 7;

            return date.AddDays(-daysIntoWeek).Date;

        } // End WeekStartDate
        #endregion
    }
}
