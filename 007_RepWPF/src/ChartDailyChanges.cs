/*
 * Shows each selected category's ChangeValue as coloured columns, one column series per category,
 * or a fitted trend line instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReputationLib;

namespace RepWPF
{
    public class ChartDailyChanges : RepChart2
    {
        public ChartDailyChanges(string name):base(name, ChartNames.DailyChanges)
        { }

        public override void PopulateChart(string comboTimePeriod, DateTime dateFrom, DateTime dateTo, ReputationLib.DisplayCategories categories)
        {
            this.ChartObj.Series.Clear();
            // GetSeriesList throws on an empty item set or Unknown category, which ends the whole
            // fill.
            foreach (RepCategory category in categories)
            {
           
                List<RepItem> seriesList = GetSeriesList(WpfGlobals.Scraper.Reputations, comboTimePeriod, category, dateFrom, dateTo);
            
                // The trend path fits ChangeValue only when TitlePrefix is "Accumulated By Day";
                // for other prefixes the line tracks Value, not the ChangeValue the columns show.
                if (this.ShowTrendLine)
                {
                    //Calculates trend line and sets chart properties.
                    CalculateTrendLine(seriesList, categories.Count);  
                }
                else
                {
                    MakeColumn(seriesList, category.ToString(),"TimeScraped", "ChangeValue", Globals.CategoryColors[category]);
                }
            }

            // Runs after all series so it can read the date range stored by GetSeriesList.
            FormatChartAxes();
        }
    }
}
