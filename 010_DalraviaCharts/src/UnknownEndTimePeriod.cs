/*
 * Describes a period by its start date and a duration instead of an end date, with value equality
 * over those two values so that matching instances compare equal and hash alike.
 */
using System;

namespace Dalravia.Charts
{
    internal class UnknownEndTimePeriod
    {
        #region Public Properties

        public DateTime StartDate { get; set; }
        public TimeSpan TimeSpan { get; set; }

        #endregion Public Properties

        #region Public Methods

        public UnknownEndTimePeriod(DateTime startDate, TimeSpan timeSpan)
        {
            StartDate = startDate;
            TimeSpan = timeSpan;
        }

        public UnknownEndTimePeriod() { }

        public override bool Equals(object obj)
        {
            var timePeriod = obj as UnknownEndTimePeriod;
            if (timePeriod != null)
            {
                return (timePeriod.StartDate == StartDate && timePeriod.TimeSpan == TimeSpan);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equal instances always produce equal hashes, because the same two fields that Equals
            // compares are the ones combined here by XOR.
            return StartDate.GetHashCode() ^ TimeSpan.GetHashCode();
        }

        #endregion Public Methods
    }
}
