/*
 * Pairs a start date with an end date and gives the pair value equality, so instances with the
 * same two dates compare equal and hash alike, for example as dictionary keys.
 */
using System;

namespace Dalravia.Charts
{
    internal class TimePeriod
    {
        #region Public Properties

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        #endregion Public Properties

        #region Public Methods

        public TimePeriod(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public TimePeriod() { }

        public override bool Equals(object obj)
        {
            var timePeriod = obj as TimePeriod;
            // The as cast yields null for a null argument or any non-TimePeriod object, so both
            // cases return false.
            if (timePeriod != null)
            {
                return (timePeriod.StartDate == StartDate && timePeriod.EndDate == EndDate);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return StartDate.GetHashCode() ^ EndDate.GetHashCode();
        }

        #endregion Public Methods
    }
}
