using Dalravia.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using ReputationLib;

namespace RepWPF
{
    /// <summary>
    /// Base for the reputation charts: wraps either a Chart or a PieChart, never both, and holds
    /// the date range last used by GetSeriesList for axis formatting.
    /// </summary>
    public class RepChart2
    {
#region fields
        protected DateTime m_dateFrom;
        protected DateTime m_dateTo;
        public Chart ChartObj { get; private set; }
        public PieChart PieChartObj { get; private set; }
        public string TitlePrefix { get; set; }
        public bool ShowTrendLine { get; set; }
#endregion

#region Events

        public event NoDataEventHandler NoDataEvent = delegate { };
#endregion

#region methods

        /// <summary>
        /// Exactly one of ChartObj and PieChartObj is set, chosen by isPie; the other stays null,
        /// so every member checks which one exists before using it.
        /// </summary>
        public RepChart2(string titlePrefix, ChartNames chartObjName, bool isPie = false)
        {
            ShowTrendLine = false;
            TitlePrefix = titlePrefix;
     
            PieChartObj = null;
            ChartObj = null;
            if (isPie)
            {
                PieChartObj = new PieChart();
                PieChartObj.Name = chartObjName.ToString();
                // Tag points back to this wrapper so code holding only the control can reach it.
                PieChartObj.Tag = this;
                PieChartObj.TabIndex = 1;
                PieChartObj.Margin = new Thickness(10);
            }
            else
            {
                ChartObj = new Chart();
                ChartObj.Name = chartObjName.ToString();
                ChartObj.Tag = this;
                ChartObj.TabIndex = 1;
                ChartObj.Margin = new Thickness(10);
                ChartObj.Series.Clear();
            }
        }

        /// <summary>
        /// Sets the title of the current chart with the current category.
        /// </summary>
        protected void SetTitle(string period)
        {
            // The chart's Name (from ChartNames) is the base title; a non-empty period is appended
            // after a space.
            string title = ChartObj != null? ChartObj.Name : PieChartObj.Name;

            if (!string.IsNullOrEmpty(period))
            {
                title = string.Format("{0} {1}", title, period);
            }

            if (ChartObj != null)
            {
                ChartObj.Title = title;
            }
            else
            {
                PieChartObj.Title = title;
            }
        }

        /// <summary>
        /// Base version only clears line/column series; pie charts have nothing cleared here.
        /// </summary>
        public virtual void PopulateChart(string comboTimePeriod, DateTime dateFrom, DateTime dateTo, DisplayCategories categories)
        {                  
            if (ChartObj != null)
            {
                ChartObj.Series.Clear();
            }  
        }

        /// <summary>
        /// Gets a list of reputation items (by category) for the displayed time span. Makes sure the items are sorted by timescraped, newest
        /// to the oldest.
        /// </summary>
        protected virtual List<RepItem> GetSeriesList(RepItemCollection repItems, string comboTimePeriod, RepCategory category, DateTime dateFrom, DateTime dateTo)
        {
            //Ensure at least 1 reputation item is in the set.
            if( repItems.Count <= 0) { throw new Exception(string.Format("No reputation items found. ({0} / {1})", comboTimePeriod, category.ToString())); }
            // Unknown is rejected so a filter never silently matches items with no category.
            if (category == RepCategory.Unknown) { throw new Exception(string.Format("Invalid reputation cateory. ({0} / {1})", comboTimePeriod, category.ToString())); }
            // Only "Specified Period" uses the caller's dateFrom, so only there must it be set.
            if (comboTimePeriod == "Specified Period" && dateFrom.Ticks == 0) { throw new Exception(string.Format("Invalid start date (dateFrom) used for retrieving series data. ({0} / {1})", comboTimePeriod, category.ToString())); }
            if (dateTo.Ticks == 0) { throw new Exception(string.Format("Invalid end date (dateTo) used for retrieving series data. ({0} / {1})", comboTimePeriod, category.ToString())); }

            // Adding minus its own ticks resets dateFrom to zero ticks, so each case below can add
            // the computed start's ticks onto a clean base.
            if (comboTimePeriod != "Specified Period" && dateFrom.Ticks > 0)
            {
                // Example: 1200 ticks plus -1200 ticks gives 0.
                dateFrom = dateFrom.AddTicks(dateFrom.Ticks * -1);
            }

            // Any period string not listed leaves dateFrom at zero ticks, so all items up to
            // dateTo are included.
            switch (comboTimePeriod)
            {
                case "Current Week":
                    //Starts at the latest monday (SUN and MON use the previous week)
                    dateFrom = dateFrom.AddTicks(Math.Max(0, dateTo.WeekStartDate().Ticks));
                    break;
                case "Current Month":
                    //Starts at the first day of the current month.
                    dateFrom = dateFrom.AddTicks(Math.Max(0, dateTo.AddDays((dateTo.Day - 1) * -1).Ticks));

                    break;
                case "Current Year":
                    //Start at January 1st of the year of the displayTo date.
                    dateFrom = dateFrom.AddTicks(Math.Max(0, dateTo.AddDays((dateTo.DayOfYear - 1) * -1).Ticks));
                    break;
                case "Last 7 days":
                    // Math.Max guards against a negative tick count, which AddTicks would reject.
                    dateFrom = dateFrom.AddTicks(Math.Max(0, dateTo.AddDays(-7).Ticks));
                    break;
                case "Last 30 days":
                    dateFrom = dateFrom.AddTicks(Math.Max(0, dateTo.AddDays(-30).Ticks));
                    break;
                case "Last 365 days":
                    dateFrom = dateFrom.AddTicks(Math.Max(0, dateTo.AddDays(-365).Ticks));
                    break;
                case "Specified Period":
                    //Ensure that the from date is not before the to date
                    if (dateTo < dateFrom) { throw new Exception(string.Format("End date (dateTo) cannot be ealier than start date (dateFrom). ({0} / {1})", comboTimePeriod, category.ToString())); }
                    break;
            }

            //Remember the dateranges
            m_dateTo = dateTo;
            m_dateFrom = dateFrom;

            //Get the reputation items based on category and if they fall between the dates. (Get the timerange + 1 day to make it inclusive [otherwise we won't get data from todays scrape/today])
            // Result keeps the order of repItems; nothing here sorts it.
            return repItems.Where(item => item.Category == category && (item.TimeScraped.Between( dateFrom, dateTo,true))).ToList<RepItem>();
        }


        /// <summary>
        /// Rounds a maximum up to whole thousands, then above 10k to the next 5k and above 100k to
        /// the next 50k. Example: 12300 becomes 13, then 15, giving 15000. An exact multiple still
        /// moves up a step: 15000 gives 20000.
        /// </summary>
        protected virtual int NormalizeMaxY(int maxY)
        {
          

            int thousands = (int)Math.Ceiling(((double)maxY / 1000));
            if (thousands > 100) //If higher than 100k
            {
                thousands = thousands + (50 - thousands % 50);
            }
            else if (thousands > 10) //If higher than 10k
            {
                thousands = thousands + (5 - thousands % 5);
            } 
            
            maxY = 1000 * thousands;
            return maxY;
        }

        /// <summary>
        /// Tick spacing for the Y axis, stepping by the same thresholds as NormalizeMaxY: 50000
        /// above 100k, 10000 above 10k, 1000 above 1k, otherwise 100.
        /// </summary>
        protected virtual int NormalizeInterval(int maxY)
        {
            int result = 0;
            if (maxY > 100000)
            {
                result = 50000;
            }
            else if (maxY > 10000)
            {
                result = 10000;
            }
            else if (maxY > 1000)
            {
                result = 1000;
            }
            else
            {
                result = 100;
            }
            return result;
        }

        protected void RaiseNoDataEvent()
        {
            // The event has an empty default handler, so raising it with no subscribers is
            // allowed.
            NoDataEvent(this, null);
        }

        /// <summary>
        /// Applies custom style properties for the Style passed on. (Note: PieChart only)
        /// </summary>
        /// <param name="style"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        private void SetStyleProperty(Style style, DependencyProperty property, object value)
        {
            style.Setters.Add(new Setter(property, value));
        }


        /// <summary>
        /// Calculates the slope of a line using the equation: y^ = a + b(x)
        /// </summary>
        protected void CalculateTrendLine(List<RepItem> data, int categoryCount)
        {
            //Do not show trendline for pies
            if (ChartObj != null && ShowTrendLine)
            {

                LineSeries ls = new LineSeries();
                List<RepItem> trendItems = new List<RepItem>();

                int len = data.Count;
                double[] yVals = new double[len];
                for (int n = 0; n < len; n++)
                {
                    // Daily charts fit on ChangeValue; all others fit on Value.
                    yVals[n] = TitlePrefix == "Accumulated By Day" ? data[n].ChangeValue: data[n].Value;
                }

                double a = 0, b = 0;

                Globals.Regress(yVals, ref a, ref b);
                for (int i = 0; i < len; i++)
                {
                    // Clones keep the originals untouched; only the fitted field is overwritten.
                    trendItems.Add(data[i].Clone());
                    double yHat = a + b * i;
                  

                    // The plotted field must match the field fitted; MakeDataLine is told the same
                    // choice below.
                    if (TitlePrefix == "Accumulated By Day")
                    {
                        trendItems[i].ChangeValue = Convert.ToInt32(yHat);
                    }
                    else
                    {
                        trendItems[i].Value = Convert.ToInt32(yHat);
                    }
                }
                // Reads trendItems[0], so an empty data list throws here.
                this.MakeDataLine(trendItems, trendItems[0].Category.ToString(), "TimeScraped", TitlePrefix == "Accumulated By Day" ? "ChangeValue" : "Value", Globals.CategoryColors[trendItems[0].Category]);
           
            }
        }

        protected void FormatChartAxes()
        {
            if (ChartObj != null)
            {
                TimeSpan dateInterval = m_dateTo - m_dateFrom;
                string labelFormat = "{0:MMM yyyy}";
                DateTimeAxisIntervalSpan axisInterval = DateTimeAxisIntervalSpan.Months;

                // Ranges up to 7 days label weekdays, up to 30 days label dates weekly, longer
                // ones label months.
                if (dateInterval.TotalDays <= 7) //Show days of the week Sun-Mon for the last 7 days and current week.
                {
                    labelFormat = "{0:ddd}";
                    axisInterval = DateTimeAxisIntervalSpan.Days;
                }
                else if (dateInterval.TotalDays <= 30)
                {
                    labelFormat = "{0:MMM dd}";
                    axisInterval = DateTimeAxisIntervalSpan.Weeks;
                }

                //X-Axis Settings
                if (ChartObj.XAxis != null)
                {
                    // "as" casts yield null for other axis types, and the next lines would then
                    // throw.
                    DateTimeAxis dateAxis = ChartObj.XAxis as DateTimeAxis;
                    dateAxis.ShowMinorTicks = false;
                    dateAxis.Title = "Date Period";
                    dateAxis.MajorTickIntervalType = axisInterval;
                    dateAxis.LabelFormatString = labelFormat;
                    dateAxis.ShowGridlines = false;
                 
                }

                //Y-Axis Settings
                if (ChartObj.YAxis != null)
                {
                    
                    LinearAxis linAxis = ChartObj.YAxis as LinearAxis;
                    linAxis.Title = "Reputation Points";
                    // "#,###" shows zero as an empty label.
                    linAxis.LabelFormatString = "{0:#,###}";
                }
            }
        }



        /// <summary>
        /// Creates and adds a column series to the current chart using the parameters to set the 
        /// DataSeries and column color.
        /// </summary>
        protected void MakeColumn(List<RepItem> data, string seriesTitle, string xProperty, string yProperty, Brush colorBrush)
        {

            if (ChartObj != null)
            {
                BindableDataSeries dataSeries = new BindableDataSeries(seriesTitle);
                dataSeries.ItemsSource = data;
                dataSeries.XValueBinding = new Binding(xProperty);
                dataSeries.YValueBinding = new Binding(yProperty);

                ColumnSeries columns = new ColumnSeries();
                columns.DataSeries = dataSeries;
                columns.PointFill = colorBrush;
                columns.ToolTipEnabled = true;

                // A missing resource keeps the library's default tooltip.
                ControlTemplate tooltipTemplate = Application.Current.Resources["ChangeValueToolTipTemplate"] as ControlTemplate;
                if (tooltipTemplate != null)
                {
                    columns.ToolTipTemplate = tooltipTemplate;
                }
                ChartObj.Series.Add(columns);
            }
        }

        /// <summary>
        /// Creates and adds a line series to the current chart using the parameters to set the DataSeries
        /// and the line color, point size and point color.
        /// </summary>
        protected void MakeDataLine(List<RepItem> data, string seriesTitle, string xProperty, string yProperty, Brush colorBrush)
        {

            if (ChartObj != null)
            {
                BindableDataSeries dataSeries = new BindableDataSeries(seriesTitle);
                dataSeries.ItemsSource = data;
                dataSeries.XValueBinding = new Binding(xProperty);
                dataSeries.YValueBinding = new Binding(yProperty);

                LineSeries lineSeries = new LineSeries();
                lineSeries.DataSeries = dataSeries;
                lineSeries.LineStroke = colorBrush;
                lineSeries.LineStrokeThickness = 1.5;
                lineSeries.ToolTipEnabled = true;
                lineSeries.PointFill = colorBrush;
                lineSeries.PointSize = 5;
                // Point markers are hidden whenever trend lines are on, including on the trend
                // line itself.
                lineSeries.ShowPoints = !this.ShowTrendLine;
                ControlTemplate tooltipTemplate = Application.Current.Resources["ValueToolTipTemplate"] as ControlTemplate;
                if (tooltipTemplate != null)
                {
                    lineSeries.ToolTipTemplate = tooltipTemplate;
                }
                ChartObj.Series.Add(lineSeries);
            }
        }

        /// <summary>
        /// Creates a pie, adding the data for the current data selection, the name of the pie, 
        /// and the property of the RepItem objects used for the values of the pie.
        /// </summary>
        protected void MakePie(List<RepItem> data, string seriesTitle, string yProperty)
        {
            if (PieChartObj != null)
            {

                DisplayCategories categories = new DisplayCategories();

                foreach (RepItem item in data)
                {
                    categories.Add(item.Category);
                }

                DataSeries<RepCategory, int> dataSeries = new DataSeries<RepCategory, int>();
                // The palette is rebuilt in step with the data, one style per item, so slice i
                // takes item i's category color.
                this.PieChartObj.Palette.Clear();
                foreach (RepItem item in data)
                {

                    dataSeries.Add(item.GetPieDataPoint());
                   
                    PieChartObj.Palette.Add(MakePieSliceStyle(item.Category));                   
                }

                this.PieChartObj.DataSeries = dataSeries;

                //Tool tip
                var tooltipTemplate = Application.Current.Resources["PieToolTipTemplate"] as ControlTemplate;
                if (tooltipTemplate != null)
                {
                    PieChartObj.ToolTipTemplate = tooltipTemplate;
                }
                PieChartObj.ToolTipEnabled = true;
            }
        }


        /// <summary>
        /// Creates a style for the pie slice to give it a color
        /// </summary>
        private Style MakePieSliceStyle(RepCategory category)
        {
            // Fill comes from Globals.CategoryColors; a category missing there throws.
            Style sliceStyle = new Style(typeof(Dalravia.Charts.PiePiece));
            SetStyleProperty(sliceStyle, PiePiece.FillProperty, Globals.CategoryColors[category]);
            SetStyleProperty(sliceStyle, PiePiece.StrokeProperty, Brushes.Black);
            SetStyleProperty(sliceStyle, PiePiece.StrokeThicknessProperty, 1.0);

            return sliceStyle;

        }
        #endregion
    }
}
