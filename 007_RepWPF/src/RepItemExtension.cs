using Dalravia.Charts;
using System;
using ReputationLib;

namespace RepWPF
{
    /// <summary>
    /// Builds Dalravia data points from RepItem fields: date/Value, date/ChangeValue, and
    /// category/Value for pie slices.
    /// </summary>
    public static class RepItemExtension
    {
        /// <summary>
        /// Gets a date type datapoint for the DateTimeAxis of the chart. Requires TimeScraped, Value of current repitem
        /// </summary>
        public static DataPoint<DateTime, int> GetValueDataPoint(this RepItem item)
        {
            return new DataPoint<DateTime, int>(item.TimeScraped, item.Value);
        }

        public static DataPoint<DateTime, int> GetChangeValueDataPoint(this RepItem item)
        {
            return new DataPoint<DateTime, int>(item.TimeScraped, item.ChangeValue);
        }

        /// <summary>
        /// Slices are keyed by category and sized by Value.
        /// </summary>
        public static DataPoint<RepCategory, int> GetPieDataPoint(this RepItem item)
        {
            return new DataPoint<RepCategory, int>(item.Category, item.Value);
        }
    }
}
