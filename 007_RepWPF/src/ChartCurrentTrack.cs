/*
 * Plots each selected category's reputation Value over time as a line, or only its fitted trend
 * line when ShowTrendLine is set. Series are cleared first, so repeated calls replace lines
 * instead of stacking them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReputationLib;

namespace RepWPF
{
    public class ChartCurrentTrack : RepChart2
    {
        public ChartCurrentTrack(string name):base(name, ChartNames.CurrentTrack)
        { }

        public override void PopulateChart(string comboTimePeriod, DateTime dateFrom, DateTime dateTo, ReputationLib.DisplayCategories categories)
        {
            this.ChartObj.Series.Clear();
            
            foreach (RepCategory category in categories)
            {
                List<RepItem> seriesList = GetSeriesList(WpfGlobals.Scraper.Reputations, comboTimePeriod, category, dateFrom, dateTo);

                if (this.ShowTrendLine)
                {
                    //Calculates trend line and sets chart properties.
                    CalculateTrendLine(seriesList, categories.Count);
                }
                else
                {
                    MakeDataLine(seriesList, category.ToString(), "TimeScraped", "Value", Globals.CategoryColors[category]);
                }
                    
              
            }

            // Must follow the loop: the axis spacing uses the date range that the last
            // GetSeriesList call stored.
            FormatChartAxes();
        }
    }
}
