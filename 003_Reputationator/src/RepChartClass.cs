using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Collections.Generic;
using ReputationLib;

namespace Reputationator {
    #region Base RepChart class
    /// <summary>
    /// Base class for all charts shown in Result window. DO NOT use this class for your derived
    /// chart class.
    /// </summary>
    public class RepChart {
        #region -- Data Members --
        #region Public Properties
        /// <summary>
        /// Public property: Gets the contained Chart object
        /// </summary>
        public Chart ChartObj { get; private set; }
        /// <summary>
        /// Event for communicating to RepResultWindow that there is no data to populate on screen.
        /// </summary>
        public event NoDataEventHandler NoDataEvent = delegate { };
        /// <summary>
        /// Switch to show/hide Trend Line in the chart
        /// </summary>
        public bool ShowTrendLine { get; set; }
        #endregion

        #region Private & Protected Data Members
        /// <summary>
        /// Used to keep time period for series data
        /// </summary>
        protected DateTime m_dateFrom;
        /// <summary>
        /// Used to keep time period for series data
        /// </summary>
        protected DateTime m_dateTo;
        /// <summary>
        /// Used for showing the series legend color
        /// </summary>
        public static Dictionary<RepCategory, Color> m_seriesColors = new Dictionary<RepCategory, Color>();
        #endregion
        #endregion

        #region -- Functions --
        #region Constructor / Destructor
        /// <summary>
        /// Constructor. Creates a floating chart window.
        /// </summary>
        /// <param name="name"></param>
        public RepChart( string name ) {
            ShowTrendLine = false;
            InitSeriesColors();

            ChartObj = new Chart();

            // Attach beginning UI behaviors for Chart
            ChartObj.Name = name;
            ChartObj.Dock = DockStyle.Fill;
            // The chart starts hidden, and the result window decides when to show it.
            ChartObj.Visible = false;
            // The Tag refers back to this wrapper, so code holding only the Chart can reach it.
            ChartObj.Tag = this;
            ChartObj.Location = new Point( 0, 0 );
            ChartObj.TabIndex = 1;
            ChartObj.Text = name;
            ChartObj.Palette = ChartColorPalette.BrightPastel;
            ChartObj.AntiAliasing = AntiAliasingStyles.All;

            // The default areas and legends are removed so that exactly one area named
            // "ChartArea1" exists. Derived charts address it by that name.
            ChartObj.Series.Clear();
            ChartObj.ChartAreas.Clear();
            ChartObj.Legends.Clear();

            // By default, one ChartArea, one Legend
            ChartObj.ChartAreas.Add( new ChartArea( "ChartArea1" ) );
            ChartObj.Legends.Add( new Legend( "Legend1" ) );
        }
        #endregion

        #region Handling Chart Title
        /// <summary>
        /// Creating Chart Title
        /// </summary>
        /// <param name="period">Periody text to be displayed as subtitle</param>
        protected void SetTitle( string period ) {
            string title = ChartObj.Name;
            if (!string.IsNullOrEmpty( period ))
                title = string.Format( "{0} {1}", ChartObj.Name, period );
            // The title is created once and then only its text is updated, so repeated populations
            // do not stack titles.
            if (ChartObj.Titles.Count == 0)
                ChartObj.Titles.Add( new Title( title, System.Windows.Forms.DataVisualization.Charting.Docking.Top,
                                                m_titleFont, Color.Black ) );
            else
                ChartObj.Titles[0].Text = title;
        }
        protected Font m_titleFont = new Font( "Arial", 12f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel );
        #endregion

        #region Chart Populating Routine
        /// <summary>
        /// Routine to populate chart data. This routine MUST be overridden in the derived class
        /// for each specific chart class the user needs. Failure to do so will throw an exception.
        /// </summary>
        /// <param name="scraper"></param>
        /// <param name="comboTimePeriod"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="categories"></param>
        public virtual void PopulateChart( RepScraper scraper, string comboTimePeriod, DateTime dateFrom, DateTime dateTo, DisplayCategories categories ) {
            // A bare RepChart cannot populate, so every chart shown must be a derived class.
            throw new System.NotImplementedException( "You MUST use an overridden version of this method in your derived class." );
        }
        /// <summary>
        /// Sets a series color to be shown in the color legend
        /// </summary>
        protected virtual void InitSeriesColors() {
            // The color map is static and shared by every chart, so only the first constructed
            // chart fills it. Every category passed to CreateSeries needs an entry here, or the
            // dictionary lookup throws.
            if (m_seriesColors.Count == 0) {
                m_seriesColors.Add( RepCategory.AdvisorBot, Color.DarkRed );
                m_seriesColors.Add( RepCategory.BattleBot, Color.DarkGreen );
                m_seriesColors.Add( RepCategory.BuildingBot, Color.Magenta );
                m_seriesColors.Add( RepCategory.CustomBot, Color.Goldenrod );
                m_seriesColors.Add( RepCategory.FactoryBot, Color.Purple );
                m_seriesColors.Add( RepCategory.FighterBot, Color.Olive );
                m_seriesColors.Add( RepCategory.DefenderBot, Color.LightSteelBlue );
                m_seriesColors.Add( RepCategory.PlayerSkin, Color.Orange );
            }
        }
        #endregion

        #region Utility functions
        /// <summary>
        /// Retrieves series list for RepCategory, user-specified time period in dateFrom and dateTo
        /// </summary>
        /// <param name="repItems"></param>
        /// <param name="category"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <returns></returns>
        protected virtual List<RepItem> GetSeriesList( RepItemCollection repItems, string comboTimePeriod, RepCategory category, DateTime dateFrom, DateTime dateTo ) {
            if (repItems.Count <= 0)
                throw new Exception( string.Format( "No reputation items found. ({0} / {1})", comboTimePeriod, category.ToString() ) );
            if (category == RepCategory.BlankItem)
                throw new Exception( string.Format( "Invalid reputation cateory. ({0} / {1})", comboTimePeriod, category.ToString() ) );
            // Only "Specified Period" uses the caller's start date, so a zero start date is
            // rejected only in that mode. The other modes compute their own start below.
            if (comboTimePeriod == "Specified Period" && dateFrom.Ticks == 0)
                throw new Exception( string.Format( "Invalid start date (dateFrom) used for retrieving series data. ({0} / {1})", comboTimePeriod, category.ToString() ) );
            if (dateTo.Ticks == 0)
                throw new Exception( string.Format( "Invalid end date (dateTo) used for retrieving series data. ({0} / {1})", comboTimePeriod, category.ToString() ) );

            if (comboTimePeriod != "Specified Period" && dateFrom.Ticks > 0)
                dateFrom.AddTicks( dateFrom.Ticks * -1 );
            switch (comboTimePeriod) {
                case "Current Week":
                    // Callers pass a zero-tick dateFrom for every preset period, so adding the
                    // absolute ticks of the computed start sets dateFrom to that start. Math.Max
                    // keeps the added amount from going negative.
                    dateFrom = dateFrom.AddTicks( Math.Max( 0, dateTo.WeekStartDate().Ticks ) );
                    break;
                case "Current Month":
                    // Moves back (Day - 1) days to reach the first of the month and keeps dateTo's
                    // time of day. For example, on the 17th it goes back 16 days to the 1st.
                    dateFrom = dateFrom.AddTicks( Math.Max( 0, dateTo.AddDays( (dateTo.Day - 1) * -1 ).Ticks ) );
                    break;
                case "Current Year":
                    // Goes back (DayOfYear - 1) days to reach the first of January. For example,
                    // day 40 goes back 39 days.
                    dateFrom = dateFrom.AddTicks( Math.Max( 0, dateTo.AddDays( (dateTo.DayOfYear - 1) * -1 ).Ticks ) );
                    break;
                case "Last 7 days":
                    dateFrom = dateFrom.AddTicks( Math.Max( 0, dateTo.AddDays( -7 ).Ticks ) );
                    break;
                case "Last 30 days":
                    dateFrom = dateFrom.AddTicks( Math.Max( 0, dateTo.AddDays( -30 ).Ticks ) );
                    break;
                case "Last 365 days":
                    dateFrom = dateFrom.AddTicks( Math.Max( 0, dateTo.AddDays( -365 ).Ticks ) );
                    break;
                case "Specified Period":
                    // Only a caller-given range can be reversed. The preset periods always produce
                    // a start at or before dateTo.
                    if (dateTo < dateFrom)
                        throw new Exception( string.Format( "End date (dateTo) cannot be ealier than start date (dateFrom). ({0} / {1})", comboTimePeriod, category.ToString() ) );
                    break;
            }
            // These are stored so that the derived chart titles can show the range that was
            // actually used.
            m_dateTo = dateTo;
            m_dateFrom = dateFrom;

            // Search list
            return (from item in repItems
                    where ((item.Category == category) && 
                           (item.TimeScraped.Between( dateFrom, dateTo, true )))
                    select item).ToList();
        }
        /// <summary>
        /// Calculate maximum Y value for reputation bar charts
        /// </summary>
        /// <param name="maxY">The highest point value during the selected time period</param>
        /// <returns>The normalized highest Y-value</returns>
        protected virtual int NormalizeMaxY( int maxY ) {
            // The maximum is rounded up to whole thousands, then to a step of 5 above 10 thousand,
            // or a step of 50 above 100 thousand. For example, 12,345 gives 13, then 15, so
            // 15,000. 234,000 gives 234, then 250, so 250,000. 3,200 gives 4,000.
            int unit = (int)Math.Ceiling( maxY / 1000.0 );
            if (unit > 100) {
                unit = unit + (50 - (unit % 50));
            } else if (unit > 10) {
                unit = unit + (5 - (unit % 5));
            }
            maxY = unit * 1000;
            return maxY;
        }
        /// <summary>
        /// Calculate interval for Y values. Intervals will be 5 times smaller than the maximum Y value
        /// </summary>
        /// <param name="maxY">Highest point value during selected time period</param>
        /// <returns></returns>
        protected virtual int NormalizeInterval( int maxY ) {
            // The interval bands follow the bands used by NormalizeMaxY, so the axis gets a
            // manageable number of gridlines. For example, 15,000 gives a 10,000 step.
            int interval = 0;
            if (maxY > 100 * 1000)
                interval = 50 * 1000;
            else if (maxY > 10 * 1000)
                interval = 10 * 1000;
            else if (maxY > 1 * 1000)
                interval = 1 * 1000;
            else
                interval = 100;
            return interval;
        }
        // Method to raise NoDataEvent event to RepResultWindow
        protected void RaiseNoDataEvent() {
            // The handler list starts with an empty delegate, so raising the event needs no null
            // check.
            NoDataEvent( this, null );
        }
        /// <summary>
        /// Calculates linear regression
        /// </summary>
        /// <param name="series">The series that the TrendLine is applied to</param>
        protected void CalculateTrendLine( Series series, int categoryCount ) {
            if (ShowTrendLine) {
                // Create another series
                int len = series.Points.Count;
                Series trendLine = new Series( "Trend", len );
                trendLine.ChartArea = ChartObj.ChartAreas[0].Name;
                trendLine.ChartType = SeriesChartType.Line;
                trendLine.XValueType = ChartValueType.DateTime;
                trendLine.YValueType = ChartValueType.Double;
                // With a single category the trend is black so it stands apart from the series.
                // With several categories it shares the series color so each trend can be matched
                // to its series.
                trendLine.Color = categoryCount > 1 ? series.Color : Color.Black;

                // Perform linear regression
                double[] yData = new double[len];
                for (int n = 0; n < series.Points.Count; n++) {
                    yData[n] = series.Points[n].YValues[0];
                }
                double a = 0, b = 0;
                Globals.Regress( yData, ref a, ref b );

                // Add point for Trend series
                for (int n = 0; n < len; n++) {
                    // Regression x-values are the point indexes 0 to len-1, not the dates. The
                    // trend is therefore linear in point order, and each y-value is drawn at the
                    // original point's date.
                    double y = a + b * n; // Linear recurrence equation
                    trendLine.Points.AddXY( series.Points[n].XValue, y );
                }

                // Add Trend series to Chart
                trendLine.Name = string.Format( "{0} Trend", series.Name );
                ChartObj.Series.Add( trendLine );
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region Pie Chart class ( Overall Statistics )
    /// <summary>
    /// Chart for showing reputation composition (what categories make up total point sum) on a Pie Chart
    /// </summary>
    public class ChartOverall : RepChart {
        #region -- Functions --
        #region - Constructor/Destructor -
        /// <summary>
        /// Constructor: nothing to do but calls base class constructor
        /// </summary>
        /// <param name="name">Chart name to show in Color Legend</param>
        public ChartOverall( string name ) : base( name ) {
        }
        #endregion

        #region - Chart Populating routine -
        /// <summary>
        /// Implementation of PopulateChart method
        /// </summary>
        /// <param name="scraper"></param>
        /// <param name="comboTimePeriod"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="categories">List of categories among the reputations to be counted</param>
        public override void PopulateChart( RepScraper scraper, string comboTimePeriod, DateTime dateFrom, DateTime dateTo,
                                            DisplayCategories categories ) {
            ChartObj.Series.Clear();

            // The pie shows only the day of the last scraped item, so Reputations must contain at
            // least one item, or Last() throws.
            DateTime lastScrapeDate = scraper.Reputations.Last().TimeScraped.Date;
            SetTitle( string.Format( "as of {0}", lastScrapeDate.ToString( "dd MMM yyyy" ) ) );
            List<RepItem> seriesList =
                (from item in scraper.Reputations
                where (item.TimeScraped.Date == lastScrapeDate) &&
                      categories.Contains( item.Category ) &&
                      (item.Category != RepCategory.PlayerSkin)
                select item).ToList();
            ChartObj.Series.Add( CreateSeries( seriesList ) );
            // The series name "Series1" must match the name given in CreateSeries. Sorting puts
            // the largest slices first.
            ChartObj.DataManipulator.Sort( PointSortOrder.Descending, "Y", "Series1" );
        }
        /// <summary>
        /// Implementation of CreateSeries method
        /// </summary>
        /// <param name="list">The reputation list from which series will be made</param>
        /// <returns>Created series object</returns>
        private Series CreateSeries( List<RepItem> list ) {
            // This name is the one the descending sort in PopulateChart refers to.
            Series series = new Series( "Series1", list.Count );
            series.ChartType = SeriesChartType.Pie;
            series.ChartArea = ChartObj.ChartAreas[0].Name;
            series.YValueType = ChartValueType.Int32;
            series.Label = "#VALY%";
            series["PieLabelStyle"] = "Outside";

            int total = 0;
            foreach (var item in list)
                total += item.Value;
            int used = 0;
            for (int i = 0; i < list.Count; i++) {
                RepItem repItem = list[i];
                int percent = 0;
                if (i < list.Count - 1) {
                    // Each slice except the last is rounded to a whole percent and shown as at
                    // least 1%, so small categories stay visible. This step needs a nonzero total.
                    percent = (int)Math.Max( Math.Round( ((decimal)repItem.Value / total) * 100, 0, MidpointRounding.AwayFromZero ), 1 );
                    used += percent;
                } else {
                    // The last slice takes the remainder so the labels add up to exactly 100,
                    // unless the 1% minimum of small slices leaves less than 1% for it. For
                    // example, three equal values give 33, 33 and 34.
                    percent = Math.Max( 100 - used, 1 );
                }
                series.Points.Add( CreateDataPoint( percent, m_seriesColors[repItem.Category], repItem.Category.ToString() ) );
                // add border
                series.BorderColor = Color.Black;
                series.BorderWidth = 1;
                series.BorderDashStyle = ChartDashStyle.Solid;
            }

            return series;
        }
        /// <summary>
        /// Implementation of CreateDataPoint method
        /// </summary>
        /// <param name="value">Actual reputation point for the DataPoint</param>
        /// <param name="color">Point color</param>
        /// <param name="legend">Series legend to be immediately show in Color Legend</param>
        /// <returns></returns>
        private DataPoint CreateDataPoint( int value, Color color, string legend ) {
            return new DataPoint( 0, value ) {
                Color = color, LegendText = string.Format( "{0} - {1}%", legend, value ),
                IsValueShownAsLabel = true
            };
        }
        #endregion
        #endregion
    }
    #endregion

    #region Bar Chart class ( Daily reputation ) -Daily Changes
    /// <summary>
    /// Chart for showing daily reputation changes on Bar Charts (column diagram)
    /// </summary>
    public class ChartDailyChanges : RepChart {
        #region -- Functions --
        #region - Constructor/Destructor -
        /// <summary>
        /// Constructor: nothing to do but calls base class constructor
        /// </summary>
        /// <param name="name">Chart Name to shown in Color Legend</param>
        public ChartDailyChanges( string name ) : base( name ) {
        }
        #endregion

        #region - Chart Populating Routine -
        /// <summary>
        /// Implementation of PopulateChart method
        /// </summary>
        /// <param name="scraper"></param>
        /// <param name="comboTimePeriod"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="categories">List of categories among the reputations to be counted</param>
        public override void PopulateChart( RepScraper scraper, string comboTimePeriod, DateTime dateFrom, DateTime dateTo,
                                            DisplayCategories categories ) {
            bool dataFound = false;
            ChartObj.Series.Clear();
            foreach (RepCategory category in categories) {
                if (category != RepCategory.BlankItem) {
                    // For preset periods a zero start date is passed so that GetSeriesList
                    // computes the start itself.
                    List<RepItem> seriesList = GetSeriesList( scraper.Reputations, comboTimePeriod, category, 
                                                              ((comboTimePeriod == "Specified Period") ? dateFrom : new DateTime( 0 )), 
                                                              dateTo );
                    // Any category with at least one item in range counts as data, which keeps
                    // RaiseNoDataEvent from being raised.
                    dataFound = dataFound || (seriesList.Count > 0);
                    Series series = CreateSeries( category, seriesList );
                    ChartObj.Series[category.ToString()] = series;
                    if (ShowTrendLine) {
                        // Calcualte trend line
                        if (seriesList.Count > 1)
                            CalculateTrendLine( series, categories.Count );
                    }
                }
            }
            SetTitle( string.Format( "for {0} ( {1} - {2} )", comboTimePeriod, 
                                                              this.m_dateFrom.ToString( "dd MMM yyyy" ), 
                                                              this.m_dateTo.ToString( "dd MMM yyyy" ) ) );

            // adjust common properties
            int highestDailyPoints = scraper.Reputations.GetHighestDailyChangeValue( categories );
            int maxY = NormalizeMaxY( highestDailyPoints );
            int interval = NormalizeInterval( maxY );
            ChartObj.ChartAreas["ChartArea1"].AxisY.Minimum = 0;
            ChartObj.ChartAreas["ChartArea1"].AxisY.Maximum = maxY;
            ChartObj.ChartAreas["ChartArea1"].AxisY.Interval = interval;
            ChartObj.ChartAreas["ChartArea1"].AxisY.IsLogarithmic = false;

            ChartObj.ChartAreas["ChartArea1"].AxisY.Title = "Points Change From Previous Day";
            ChartObj.ChartAreas["ChartArea1"].AxisY.MajorGrid.LineColor = Color.Silver;
            ChartObj.ChartAreas["ChartArea1"].AxisX.LabelStyle.Format = "MMMdd";
            ChartObj.ChartAreas["ChartArea1"].AxisX.MajorGrid.LineColor = Color.Transparent;
            ChartObj.ChartAreas["ChartArea1"].AxisX.IntervalType = DateTimeIntervalType.Auto;
            ChartObj.ChartAreas["ChartArea1"].AxisX.IntervalOffsetType = DateTimeIntervalType.Days;
            ChartObj.ChartAreas["ChartArea1"].AxisX.IsLabelAutoFit = true;
            ChartObj.ChartAreas["ChartArea1"].AxisX.LabelAutoFitStyle =
                LabelAutoFitStyles.LabelsAngleStep45;
            var tk = new TickMark();
            // Tick marks fall at one fifth of the gridline interval. For example, an interval of
            // 1,000 gives ticks every 200.
            tk.Interval = interval * 0.2;
            tk.TickMarkStyle = TickMarkStyle.OutsideArea;
            ChartObj.ChartAreas["ChartArea1"].AxisY.MajorTickMark = tk;
            ChartObj.AntiAliasing = AntiAliasingStyles.All;
            // The result window is told after the chart is fully configured, and only when no
            // category had any item in range.
            if (dataFound == false)
                this.RaiseNoDataEvent();
        }

        /// <summary>
        /// Better normalizing routine specifically for Daily Changes reputation chart
        /// </summary>
        /// <param name="maxY">Highest Change-Value during chosen time period</param>
        /// <returns></returns>
        protected override int NormalizeMaxY( int maxY ) {
            // Daily changes are rounded up to the next hundred instead of the next thousand. For
            // example, 1,234 becomes 1,300.
            int unit = (int)Math.Ceiling( maxY / 100.0 );
            maxY = unit * 100; // Note that Change-Value is commonly lower in a day,  
            // so 100 cap is fine for normalizing purpose.
            return maxY;
        }

        /// <summary>
        /// Implementation of CreateSeries method
        /// </summary>
        /// <param name="category">System category</param>
        /// <param name="list">The reputation list from which series will be made</param>
        /// <returns>Created series object</returns>
        private Series CreateSeries( RepCategory category, List<RepItem> list ) {
            // The series name is the category name, which is also the key used when placing it in
            // ChartObj.Series.
            Series series = new Series( category.ToString(), list.Count );
            series.ChartArea = ChartObj.ChartAreas[0].Name;
            series.ChartType = SeriesChartType.Column;
            series.XValueType = ChartValueType.Date;
            series.YValueType = ChartValueType.Int32;
            series.Color = m_seriesColors[category];
            series.ToolTip = "#SERIESNAME\n#VALX{dd MMM yyyy}\n#VALY{N0}";

            for (int i = 0; i < list.Count; i++) {
                RepItem item = list[i];
                series.Points.AddXY( item.TimeScraped, item.ChangeValue );
            }
            return series;
        }
        #endregion
        #endregion
    }
    #endregion

    #region Line Chart class with markers ( Accumulated reputation ) - Accumulated
    /// <summary>
    /// Line chart for accumulative point changes per day
    /// </summary>
    public class ChartAccumulated : RepChart {
        #region -- Data Members --
        /// <summary>
        /// Used to set the Y axis' maximum value
        /// </summary>
        private int m_highestValue;
        #endregion

        #region -- Functions --
        #region - Constructor/Destructor -
        /// <summary>
        /// Constructor: calls base class constructor
        /// </summary>
        /// <param name="name">Chart Name to show in Color Legend</param>
        public ChartAccumulated( string name ) : base( name ) {
        }
        #endregion

        #region - UI Event Handlers -
        private void ChartObj_GetToolTipText( object sender, ToolTipEventArgs e ) {
            // Only hits on data points get text. The point index is checked because hit results
            // can carry a negative index.
            if (e.HitTestResult.ChartElementType == ChartElementType.DataPoint) {
                Series selSeries = e.HitTestResult.Series;
                int idx = e.HitTestResult.PointIndex;
                if (idx >= 0) e.Text = selSeries.Points[idx].ToolTip;
            }
        }
        #endregion

        #region - Chart populating routine -
        /// <summary>
        /// Implementation of PopulateChart
        /// </summary>
        /// <param name="scraper"></param>
        /// <param name="comboTimePeriod"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="categories">listof categories among the reputations to be counted</param>
        public override void PopulateChart( RepScraper scraper, string comboTimePeriod, DateTime dateFrom, DateTime dateTo,
                                            DisplayCategories categories ) {
            // Reset here so that a previous population does not widen the axis.
            m_highestValue = 0;
            ChartObj.Series.Clear();
            foreach (RepCategory category in categories) {
                if (category != RepCategory.BlankItem) {
                    // For preset periods a zero start date is passed so that GetSeriesList
                    // computes the start itself.
                    List<RepItem> seriesList = GetSeriesList( scraper.Reputations, comboTimePeriod, category, 
                                                              ((comboTimePeriod == "Specified Period") ? dateFrom : new DateTime( 0 )),
                                                              dateTo );
                    Series series = CreateSeries( category, seriesList );
                    ChartObj.Series[category.ToString()] = series;
                    if (ShowTrendLine) {
                        // Calcualte trend line
                        if (seriesList.Count > 1)
                            CalculateTrendLine( series, categories.Count );
                    }
                }
            }

            SetTitle( string.Format( "{0}", m_dateFrom.ToString( "dd MMM yyyy" ) ) );

            // Normalize Y axis
            int maxY = NormalizeMaxY( m_highestValue );
            int interval = NormalizeInterval( maxY );
            ChartObj.ChartAreas["ChartArea1"].AxisY.Minimum = 0;
            ChartObj.ChartAreas["ChartArea1"].AxisY.Maximum = maxY;
            ChartObj.ChartAreas["ChartArea1"].AxisY.Interval = interval;
            ChartObj.ChartAreas["ChartArea1"].AxisY.IsLogarithmic = false;
            ChartObj.ChartAreas["ChartArea1"].AxisY.Title = "Reputation Points";
            ChartObj.ChartAreas["ChartArea1"].AxisY.MajorGrid.LineColor = Color.Silver;
            ChartObj.ChartAreas["ChartArea1"].AxisX.MajorGrid.LineColor = Color.Silver;
            ChartObj.ChartAreas["ChartArea1"].AxisX.LabelStyle.Format = "MMMdd";
            ChartObj.ChartAreas["ChartArea1"].AxisX.IntervalType = DateTimeIntervalType.Days;
            var tk = new TickMark();
            // Tick marks here are also one fifth of the gridline interval.
            tk.Interval = interval * 0.2;
            tk.TickMarkStyle = TickMarkStyle.OutsideArea;
            tk.LineColor = Color.Black;
            ChartObj.ChartAreas["ChartArea1"].AxisY.MajorTickMark = tk;
        }

        /// <summary>
        /// Generate a series that consists of DataPoints for the specified category from a list of RepItem objects
        /// For this chart, accumulation of points are recorded in DataPoint's Y-value.
        /// </summary>
        /// <param name="category">System category</param>
        /// <param name="list">List of RepItem objects</param>
        /// <returns></returns>
        private Series CreateSeries( RepCategory category, List<RepItem> list ) {
            // The series name is the category name, which is also the key used when placing it in
            // ChartObj.Series.
            Series series = new Series( category.ToString(), list.Count );
            series.ChartArea = ChartObj.ChartAreas[0].Name;
            series.ChartType = SeriesChartType.Line;
            series.XValueType = ChartValueType.Date;
            series.YValueType = ChartValueType.Int32;
            series.Color = m_seriesColors[category];
            series.MarkerStyle = MarkerStyle.Circle;
            series.BorderWidth = 2;
            series.ToolTip = "#SERIESNAME\n#VALX{dd MMM yyyy}\n#VALY{N0}";

            int baseValue = 0;
            for (int i = 0; i < list.Count; i++) {
                RepItem item = list[i];
                // First item sets the baseline
                if (i > 0) {
                    // Each point is the gain since the first item in the range, so the line starts
                    // at 0. For example, values 500, 520 and 560 plot as 0, 20 and 60.
                    int gain = item.Value - baseValue;
                    // This tracks the largest gain across all categories and drives the Y-axis
                    // maximum. PopulateChart resets it before each run.
                    m_highestValue = Math.Max( m_highestValue, (item.Value - baseValue) );
                    series.Points.AddXY( item.TimeScraped, gain );
                } else {
                    baseValue = item.Value;
                    // The first item in range is the baseline and always plots as zero.
                    series.Points.AddXY( item.TimeScraped, 0 );
                }
            }
            return series;
        }
        #endregion
        #endregion
    }
    #endregion
}
