using System;
using System.Collections.Generic;
using System.Linq;

namespace ReputationLib
{
    /// <summary>
    /// The reputation history of member Globals.UserID, oldest first: one item per category and
    /// scrape.
    /// </summary>
    public class RepItemCollection : List<RepItem>
    {
        /// <summary>
        /// Replaces the contents with the member's stored history and works out the changes.
        /// </summary>
        public void GetData()
        {
            List<RepItem> items = RepStore.Load(Globals.UserID);

            Clear();
            AddRange(items);
            CalcChangedValues();
        }

        /// <summary>
        /// Sets each item's ChangeValue to its value less the last value of its category on an
        /// earlier day (0 for the first day). With Globals.AdjustExistingDbTotals the stored
        /// points earned, already in ChangeValue, are kept instead.
        /// </summary>
        public void CalcChangedValues()
        {
            if (Globals.AdjustExistingDbTotals)
                return;

            foreach (var category in this.GroupBy(item => item.Category))
            {
                int? previousDay = null, last = null;
                DateTime lastDate = DateTime.MinValue;

                foreach (RepItem item in category.OrderBy(item => item.TimeScraped))
                {
                    if (item.TimeScraped.Date != lastDate)
                    {
                        previousDay = last;
                        lastDate = item.TimeScraped.Date;
                    }
                    item.ChangeValue = previousDay.HasValue ? item.Value - previousDay.Value : 0;
                    last = item.Value;
                }
            }
        }

        private List<RepItem> ByCategory(RepCategory category)
        {
            return this.Where(item => item.Category == category).OrderBy(item => item.TimeScraped).ToList();
        }

        /// <summary>
        /// The category's latest value, 0 when there is none.
        /// </summary>
        public int GetLatestPointValue(RepCategory category)
        {
            RepItem latest = ByCategory(category).LastOrDefault();
            return (latest == null) ? 0 : latest.Value;
        }

        /// <summary>
        /// Points gained per day between the category's first and latest values (over at least
        /// one day).
        /// </summary>
        public int GetDailyAverage(RepCategory category)
        {
            List<RepItem> items = ByCategory(category);
            if (items.Count == 0)
                return 0;

            int days = (items.Last().TimeScraped.Date - items.First().TimeScraped.Date).Days;
            return (items.Last().Value - items.First().Value) / Math.Max(1, days);
        }

        /// <summary>
        /// Points earned in the current week, month or year (from the last value before the
        /// period began, or the period's first value), and the same rate projected over the
        /// period's length in days.
        /// </summary>
        public void GetCurrentPeriodPoints(RepPeriod period, RepCategory category, out int earned, out int projected)
        {
            DateTime today = DateTime.Now.Date;
            DateTime start = (period == RepPeriod.Week) ? today.WeekStartDate()
                           : (period == RepPeriod.Month) ? new DateTime(today.Year, today.Month, 1)
                           : new DateTime(today.Year, 1, 1);
            List<RepItem> items = ByCategory(category);

            earned = 0;
            projected = 0;
            if (items.Count == 0)
                return;

            RepItem before = items.LastOrDefault(item => item.TimeScraped.Date < start) ?? items.First();
            earned = items.Last().Value - before.Value;
            projected = (int)Math.Round((double)earned * (int)period / ((today - start).Days + 1));
        }
    }
}
