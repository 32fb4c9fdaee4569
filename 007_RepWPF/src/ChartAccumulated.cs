/*
 * Draws, for each selected category, a line of how far reputation has moved from that category's
 * first item in the period. Items come from GetSeriesList in collection order and are cloned with
 * Value replaced by the difference. They then go either to a fitted trend line or to a plain line.
 * Axes are formatted last, from the date range GetSeriesList stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReputationLib;

namespace RepWPF
{
    public class ChartAccumulated : RepChart2
    {
        /// <summary>
        /// Largest difference from a first value seen over all categories drawn by this instance.
        /// </summary>
        private int m_highestValue = 0;

        public ChartAccumulated(string name)
            : base(name, ChartNames.AccumulatedSince)
        { }

        public override void PopulateChart(string comboTimePeriod, DateTime dateFrom, DateTime dateTo, ReputationLib.DisplayCategories categories)
        {
            this.ChartObj.Series.Clear();
            foreach (RepCategory category in categories)
            {
                List<RepItem> list = GetSeriesList(WpfGlobals.Scraper.Reputations, comboTimePeriod, category, dateFrom, dateTo);

                // Example: values 100, 130, 125 become 0, 30, 25; the first item always gets 0.
                int firstValue = 0;
               
                //Generate accumulated data.
                List<RepItem> accumulatedList = new List<RepItem>();
                for(int i = 0; i < list.Count; i++)
                {
                    int changeValue = 0;
                    RepItem item = list[i];
                    
                    //Calculate changes
                    if (i > 0)
                    {
                        changeValue = item.Value - firstValue;
                        this.m_highestValue = Math.Max(this.m_highestValue, item.Value - firstValue);
                    }
                    else
                    {
                        firstValue = item.Value;
                    }
                
                    //Save cloned RepItem with changed value.
                    RepItem workRepItem = item.Clone();
                    workRepItem.Value = changeValue;
                    accumulatedList.Add(workRepItem);
                }
                
                // With the trend line on, only the fitted line is drawn, and an empty list throws
                // there.
                if (this.ShowTrendLine)
                {
                    //Calculates trend line and sets chart properties.
                    CalculateTrendLine(accumulatedList, categories.Count);
                }
                else
                {
                    MakeDataLine(accumulatedList, category.ToString(), "TimeScraped", "Value", Globals.CategoryColors[category]);
                }
            }
            
            FormatChartAxes();
        }
    }
}
