using Dalravia.Charts;
using System.Collections.Generic; // for IEnumerable
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using ReputationLib;
using System.Globalization; // for culture info (for setting string to datetime parse)

namespace RepWPF
{
    public class ChartOverall : RepChart2
    {
        public ChartOverall(string name)
            : base(name, ChartNames.Overall, isPie: true)
        {
        }
        public override void PopulateChart(string comboTimePeriod, DateTime dateFrom, DateTime dateTo, DisplayCategories categories)
        {
            // Last() throws on an empty Reputations list, so data must be fetched before this
            // chart is populated.
            DateTime lastDate = WpfGlobals.Scraper.Reputations.Last().TimeScraped.Date; // yuck!  clunky!
            SetTitle(string.Format("as of {0}", lastDate.ToString("dd MMM yyyy")));

            // pull only the latest entries in this category
            List<RepItem> qResults = null;
            // filter by category
            qResults = WpfGlobals.Scraper.Reputations.Where(item => item.TimeScraped.Date == lastDate && categories.Contains(item.Category) && item.Category != RepCategory.Total) .ToList();

            // Largest slices first, sorted by the Value property name given as a string.
            qResults.Sort(new GenericComparer<RepItem>("Value", GenericSortOrder.Descending));

            MakePie(qResults, "Overall BreakDown", "Value");
        }
    }
}
