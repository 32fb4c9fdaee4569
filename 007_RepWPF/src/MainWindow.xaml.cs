/*
 * Drives the main window of the reputation viewer. At start-up it reads command-line flags and
 * saved settings into Globals, loads stored data through the shared scraper, and after load wires
 * the child panels' controls to handlers here. Chart option changes redraw the chart through
 * ChartPanel, while the goal and user-ID boxes filter their text and enable their buttons. A
 * completed scrape is passed to the UI thread, recomputes changed values, refills the current and
 * earned points collections, and starts a separate leader scrape whose result sets the overtake
 * message. The file also holds the CheckListBox used for categories and the bindable
 * CurrentPointsItem row.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ReputationLib;

namespace RepWPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Set only near the end of Window_Loaded; the chart handlers skip rendering until then, so
        /// option changes made while the window is being built don't draw a chart early.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// Taken from the current culture so the goal box strips the same separator that
        /// String.Format inserts; with "." as the separator, "12.345" becomes "12345" before
        /// parsing.
        /// </summary>
        private readonly string groupSeparator =
            CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

        public MainWindow()
        {
            // Determine if special logic needed to confirm use of '_points_earned' field
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                // Starts at 1 because element 0 is the program path; matching is case-insensitive
                // through ToLower, and unrecognised arguments are ignored.
                for (int ii = 1; ii < args.Length; ii++)
                {
                    switch (args[ii].ToLower())
                    {
                        case "db1":   // use original _points_earned field to update/retrieve points (vs. generating on-the-fly)
                        case "/db1":
                        case "-db1":
                            Globals.AdjustExistingDbTotals = true;
                            break;

                        default:
                            break;
                    }
                }
            }

            // Initialise from saved settings
            RepSettings.Default.Reload();
            // Globals is filled from settings before InitializeComponent and before GetData, so
            // the stored-data load below runs with the saved connection string, provider and user
            // ID.
            Globals.UserID = RepSettings.Default.UserID;
            Globals.ConnectionString = RepSettings.Default.ConnectionString;
            Globals.ProviderName = RepSettings.Default.ProviderName;
            Globals.SiteUrl = RepSettings.Default.SiteUrl;

            InitializeComponent();

            WpfGlobals.Scraper.Reputations.GetData();

            // Setup Wpf Scraper logic
            WpfGlobals.Scraper.ScrapeComplete += Scraper_ScrapeComplete;
            WpfGlobals.Scraper.ScrapeFail += Scraper_ScrapeFail;
            WpfGlobals.Scraper.ScrapeProgress += Scraper_ScrapeProgress;
        }

        ~MainWindow()
        {
            // Unwires the same control handlers that AddControlEventHandlers(true) attached and
            // the scraper handlers the constructor attached.
            AddControlEventHandlers(false);

            WpfGlobals.Scraper.ScrapeComplete -= Scraper_ScrapeComplete;
            WpfGlobals.Scraper.ScrapeFail -= Scraper_ScrapeFail;
            WpfGlobals.Scraper.ScrapeProgress -= Scraper_ScrapeProgress;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Controls are primed before handlers are attached, so setting the dates and the
            // user-ID text here does not fire the TextChanged or chart handlers.
            InitControls();
            // Attaching also disables Get Data, so it stays off until the user ID is edited to a
            // positive number.
            AddControlEventHandlers(true);

            // The flag is raised before the first render and leader scrape so that later option
            // changes redraw the chart.
            m_initialized = true;
            RenderChart();
            CalculateTopSection();
        }

        private void checkBoxTrendLines_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_initialized)
            {
                RenderChart();
            }
        }

      private void checkBoxTrendLines_Checked(object sender, RoutedEventArgs e)
      {
         if (m_initialized)
         {
            RenderChart();
         }
      }

        private void comboTimePeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_initialized)
            {
                RenderChart();
            }
        }

        private void comboChart_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_initialized)
            {
                RenderChart();
            }
        }

        private void checkedLBCategories_CheckedChanged(object sender, CheckListBoxCheckedChangedEventArgs e)
        {
            if (m_initialized)
            {
                RenderChart();
            }
        }

        private void dateTimePickerGoalDate_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void buttonRecalcGoal_Click(object sender, RoutedEventArgs e)
        {
            // Ensure we have a number
            int pointsValue;
            // The group separator, commas and dots are all removed so that formatted text shown in
            // the box, such as "12,345", parses back to 12345.
            string pointsTextBoxValue = StatedGoalPanel.textBoxGoalPoints.Text.Replace(groupSeparator, "").Replace(",", "").Replace(".", "");
            // Nothing is rated without a number, nor with the goal date cleared from its picker.
            if (int.TryParse(pointsTextBoxValue, out pointsValue) && StatedGoalPanel.dateTimePickerGoalDate.SelectedDate.HasValue)
            {
                DateTime goalDate = StatedGoalPanel.dateTimePickerGoalDate.SelectedDate.Value.Date;
                DateTime today = DateTime.Now.Date;
                int lastRepPoints = WpfGlobals.Scraper.Reputations.GetLatestPointValue(RepCategory.Total);
                int averagePoints = WpfGlobals.Scraper.Reputations.GetDailyAverage(RepCategory.Total);

                // diff.Days counts whole days between the two midnight dates, and is negative when
                // the goal date has passed, which projects backwards.
                TimeSpan diff = (goalDate - today);

                // Linear projection: with 10,000 current points, a daily average of 50 and a goal
                // 30 days out, the projection is 10,000 + 1,500 = 11,500.
                int repPointsProjected = lastRepPoints + ((averagePoints * diff.Days));

                // Positive when the projection beats the goal; against a goal of 10,000 the
                // example gives 1,500, which rates Excellent.
                int differentialFromTarget = repPointsProjected - pointsValue;

                // A margin of exactly 1000 rates "Good".
                if (differentialFromTarget > 1000)
                {
                    StatedGoalPanel.labelGoalStatus.Content = "Excellent";
                }
                else if ((differentialFromTarget > -1000) && (differentialFromTarget <= 1000))
                {
                    StatedGoalPanel.labelGoalStatus.Content = "Good";
                }
                else
                {
                    StatedGoalPanel.labelGoalStatus.Content = "Poor";
                }
            }
        }

        private void textBoxGoalPoints_TextChanged(object sender, TextChangedEventArgs e)
        {
            string validText = "0123456789,";
            TextBox tb = sender as TextBox;
            // Separators are stripped first so that text already formatted by an earlier pass is
            // re-parsed from plain digits.
            string text = tb.Text.Replace(groupSeparator, "").Replace(",", "").Replace(".", "");
            int newValue = 0;

            //Only allow numbers, no empty value
            if (!String.IsNullOrEmpty(text))
            {
                // Only the last character is checked, since typing appends one character at a
                // time; pasted text with an invalid character elsewhere is passed on to
                // int.TryParse unchanged.
                char lastchar = text.Last();
                if (!validText.Contains(lastchar))
                {
                    // Drops only the one offending last character.
                    text = text.Substring(0, text.Length - 1);
                }
                if (!String.IsNullOrEmpty(text))
                {
                    // Digits beyond int range or a non-digit before the last character fail to
                    // parse; the text then stays ungrouped and the button disabled.
                    // "#,#" formats zero as an empty string, so a typed 0 clears the box.
                    if (int.TryParse(text, out newValue))
                        text = String.Format("{0:#,#}", newValue);
                }
                // Assigning Text raises this handler again. Typing "12345" yields "12,345"; the
                // second pass strips it to "12345", formats it back to "12,345", finds no change
                // and stops.
                if (tb.Text != text)
                {
                    tb.Text = text;
                    if (!String.IsNullOrEmpty(text))
                    {
                        // Puts the caret after the last character.
                        tb.SelectionStart = text.Length;
                    }
                }
            }

            // newValue stays 0 on empty or unparseable text, so Recalc is enabled only for a
            // positive goal.
            StatedGoalPanel.buttonRecalcGoal.IsEnabled = newValue > 0;
        }

        private void textBoxUserID_TextChanged(object sender, TextChangedEventArgs e)
        {
            string validText = "0123456789,";
            TextBox tb = sender as TextBox;
            // Unlike the goal box, this text is not stripped or reformatted, so the user ID stays
            // exactly as typed.
            string text = tb.Text;
            int newValue = 0;

            //Only allow numbers, no empty value
            if (!String.IsNullOrEmpty(text))
            {
                char lastchar = text.Last();
                if (!validText.Contains(lastchar))
                {
                    text = text.Substring(0, text.Length - 1);
                }
                if (!String.IsNullOrEmpty(text))
                {
                    // A comma is accepted as the last character but makes this parse fail, which
                    // leaves newValue at 0 and Get Data disabled.
                    int.TryParse(text, out newValue);
                }
                if (tb.Text != text)
                {
                    tb.Text = text;
                    if (!String.IsNullOrEmpty(text))
                    {
                        tb.SelectionStart = text.Length;
                    }
                }
            }

            // Get Data is enabled only for a positive parsed ID.
            ConfigPanel.buttonGetData.IsEnabled = newValue > 0;
        }

        private void buttonManageSvc_Click(object sender, RoutedEventArgs e)
        {
            // Start RepWinSvc manager
            ReputationLib.ExternalProcess.Run("RepSvcManager.exe", "", true);
        }

        private void buttonGetData_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(ConfigPanel.textBoxUserID.Text))
            {
                // Connection details are re-read from settings before each scrape.
                Globals.ConnectionString = RepSettings.Default.ConnectionString;
                Globals.ProviderName = RepSettings.Default.ProviderName;
                Globals.SiteUrl = RepSettings.Default.SiteUrl;

                int userid;
                string txtBoxVal = ConfigPanel.textBoxUserID.Text;
                if ((!String.IsNullOrEmpty(txtBoxVal)) && int.TryParse(txtBoxVal, out userid))
                {
                    // The parsed ID goes into the settings object and is copied to Globals so the
                    // scrape below targets it.
                    RepSettings.Default.UserID = userid;
                    ReputationLib.Globals.UserID = RepSettings.Default.UserID;
                }

                // Results arrive later through Scraper_ScrapeComplete or Scraper_ScrapeFail, which
                // the constructor attached.
                WpfGlobals.Scraper.ScrapeWebPage();
            }
        }

        private void Scraper_ScrapeComplete(object sender, ScrapeEventArgs e)
        {
            // Dispatcher.Invoke runs the block on the window's UI thread, which the collections
            // and panels need, and blocks the raising thread until the block finishes.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                             delegate()
                                                             {
                                                                 // Changed values are computed first so the top
                                                                 // section and the chart read the updated figures.
                                                                 WpfGlobals.Scraper.Reputations.CalcChangedValues();
                                                                 CalculateTopSection();

                                                                 RenderChart();
                                                             }
                                                        ));
        }

        private void Scraper_ScrapeFail(object sender, ScrapeEventArgs e)
        {
        }

        private void Scraper_ScrapeProgress(object sender, ScrapeEventArgs e)
        {
        }

        private void leaderScraper_ScrapeFail(object sender, ScrapeEventArgs e)
        {
            // Each leader scrape uses its own ScrapeLeader created in CalculateTopSection; this
            // handler detaches only itself from that instance after updating the panel.
            ScrapeLeader ld = sender as ScrapeLeader;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                 delegate()
                 {
                     UpdateLeaderInfo(sender as ScrapeLeader, false);
                 }
            ));

            ld.ScrapeFail -= leaderScraper_ScrapeFail;
        }

        private void leaderScraper_ScrapeComplete(object sender, ScrapeEventArgs e)
        {
            // Same pattern as the fail handler, but reports success so UpdateLeaderInfo computes
            // the overtake message.
            ScrapeLeader ld = sender as ScrapeLeader;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    UpdateLeaderInfo(sender as ScrapeLeader, true);
                }
            ));

            ld.ScrapeComplete -= leaderScraper_ScrapeComplete;
        }

        /// <summary>
        /// Called with true once from Window_Loaded and with false from the finalizer; both
        /// branches list the same handlers so that each one attached is removed.
        /// </summary>
        private void AddControlEventHandlers( bool add )
        {
            if (add)
            {
                ConfigPanel.buttonGetData.Click += buttonGetData_Click;
                ConfigPanel.buttonManageSvc.Click += buttonManageSvc_Click;
                ConfigPanel.textBoxUserID.TextChanged += textBoxUserID_TextChanged;
                StatedGoalPanel.textBoxGoalPoints.TextChanged += textBoxGoalPoints_TextChanged;
                StatedGoalPanel.buttonRecalcGoal.Click += buttonRecalcGoal_Click;
                StatedGoalPanel.dateTimePickerGoalDate.SelectedDateChanged += dateTimePickerGoalDate_ValueChanged;
                ChartConfigPanel.checkedLBCategories.CheckedChanged += checkedLBCategories_CheckedChanged;
                ChartConfigPanel.comboChart.SelectionChanged += comboChart_SelectionChanged;
                ChartConfigPanel.comboTimePeriod.SelectionChanged += comboTimePeriod_SelectionChanged;
                ChartConfigPanel.checkBoxTrendLines.Checked += checkBoxTrendLines_Checked;
               ChartConfigPanel.checkBoxTrendLines.Unchecked += checkBoxTrendLines_Unchecked;

            ConfigPanel.buttonGetData.IsEnabled = false;
            }
            else
            {
                ConfigPanel.buttonGetData.Click -= buttonGetData_Click;
                ConfigPanel.buttonManageSvc.Click -= buttonManageSvc_Click;
                ConfigPanel.textBoxUserID.TextChanged -= textBoxUserID_TextChanged;
                StatedGoalPanel.textBoxGoalPoints.TextChanged -= textBoxGoalPoints_TextChanged;
                StatedGoalPanel.buttonRecalcGoal.Click -= buttonRecalcGoal_Click;
                StatedGoalPanel.dateTimePickerGoalDate.SelectedDateChanged -= dateTimePickerGoalDate_ValueChanged;
                ChartConfigPanel.checkedLBCategories.CheckedChanged -= checkedLBCategories_CheckedChanged;
                ChartConfigPanel.comboChart.SelectionChanged -= comboChart_SelectionChanged;
                ChartConfigPanel.comboTimePeriod.SelectionChanged -= comboTimePeriod_SelectionChanged;
                ChartConfigPanel.checkBoxTrendLines.Checked -= checkBoxTrendLines_Checked;
                ChartConfigPanel.checkBoxTrendLines.Unchecked -= checkBoxTrendLines_Unchecked;
            }
        }

        /// <summary>
        /// All date pickers start at today; the user may clear them, so the goal and chart code
        /// check SelectedDate before reading it.
        /// </summary>
        private void InitControls()
        {
            //DateTimePicker control
            StatedGoalPanel.dateTimePickerGoalDate.SelectedDate = DateTime.Now.Date;
            StatedGoalPanel.dateTimePickerGoalDate.SelectedDateFormat = DatePickerFormat.Short;
            ChartConfigPanel.datePickerFrom.SelectedDate = DateTime.Now.Date;
            ChartConfigPanel.datePickerFrom.SelectedDateFormat = DatePickerFormat.Short;
            ChartConfigPanel.datePickerTo.SelectedDate = DateTime.Now.Date;
            ChartConfigPanel.datePickerTo.SelectedDateFormat = DatePickerFormat.Short;

            //initialise controls
            ConfigPanel.textBoxUserID.Text = Globals.UserID.ToString();
        }

        private void RenderChart()
        {
            // Get categories to be charted
            var cats = new DisplayCategories();
            // Check states are current because CheckListBox pushes each box's value back to its
            // item before raising CheckedChanged.
            foreach (CLBCategoryItem item in WpfGlobals.CLBCategories)
            {
               if ( item.IsChecked ) cats.Add(item.EnumValue);
            }

            // Chart type and period come from each combo item's displayed text, so they are
            // matched as strings such as "Specified Period".
            string graphtype = ( ChartConfigPanel.comboChart.SelectedItem as ComboBoxItem ).Content.ToString();
            string period = (ChartConfigPanel.comboTimePeriod.SelectedItem as ComboBoxItem).Content.ToString();
            // A cleared date picker, or a From date after the To date, leaves no period to chart.
            if (period == "Specified Period" && !(ChartConfigPanel.datePickerFrom.SelectedDate <= ChartConfigPanel.datePickerTo.SelectedDate)) return;
            // For any other period the range runs from DateTime's default value to now, and
            // ShowChart receives that full range along with the period name.
            DateTime datefrom = (period == "Specified Period") ? ChartConfigPanel.datePickerFrom.SelectedDate.Value : new DateTime();
            DateTime dateto = (period == "Specified Period") ? ChartConfigPanel.datePickerTo.SelectedDate.Value : DateTime.Now;

            // IsChecked is nullable; .Value reads the trend-line box's state.
            ChartPanel.ShowChart(graphtype, period, datefrom.Date, dateto.Date, cats, ChartConfigPanel.checkBoxTrendLines.IsChecked.Value);
        }

        private void CalculateTopSection()
        {
            // Current Points Section

            WpfGlobals.CurrentPoints.Clear();
            // Both collections are emptied before refilling so repeated scrapes don't append
            // duplicate rows.
            WpfGlobals.EarnedPoints.Clear();

            // One row for each category except Unknown.
            foreach (RepCategory category in Enum.GetValues(typeof(RepCategory)))
            {
                if (category != RepCategory.Unknown)                                      // Skip "Unknown" category
                {
                    // Update the Current Points tab
                    WpfGlobals.CurrentPoints.Add(
                        new CurrentPointsItem()
                        {
                            CategoryName = category.ToString(),
                            PointsAvg = String.Format("{0:#,#}", WpfGlobals.Scraper.Reputations.GetDailyAverage(category)),
                            PointsValue = String.Format("{0:#,#}", WpfGlobals.Scraper.Reputations.GetLatestPointValue(category))
                        });
                }
            }

            // Earned Points Section

            int earned, projected;
            // One row per RepPeriod value, each for the Total category; the "#,#" format renders a
            // zero as an empty cell.
            foreach (RepPeriod period in Enum.GetValues(typeof(RepPeriod)))
            {
                // Fills earned and projected through out parameters.
                WpfGlobals.Scraper.Reputations.GetCurrentPeriodPoints(period, RepCategory.Total, out earned, out projected);

                WpfGlobals.EarnedPoints.Add(
                        new EarnedPointsItem()
                        {
                            PeriodName = period.ToString(),
                            PointsProjected = String.Format("{0:#,#}", projected),
                            PointsValue = String.Format("{0:#,#}", earned)
                        });
            }

            // Leader info

            var leaderScraper = new ScrapeLeader();
            // A new ScrapeLeader is created on every call, so each completed main scrape also
            // starts a fresh leader scrape whose handlers remove themselves when they run.
            leaderScraper.ScrapeComplete += leaderScraper_ScrapeComplete;
            leaderScraper.ScrapeFail += leaderScraper_ScrapeFail;

            leaderScraper.ScrapeWebPage();
        }

        private void UpdateLeaderInfo(ScrapeLeader sender, bool success)
        {
            bool newLeader;
            
            // The last leader seen, the date first seen and the points held then are kept in user
            // settings between runs.
            string leadername = RepSettings.Default.LeaderName;
            int leaderpoints = RepSettings.Default.LeaderPoints;
            DateTime leaderdate = RepSettings.Default.LeaderDate;
            
            // A leader counts as new when no name was stored or when the scraped name differs from
            // it.
            newLeader = (string.IsNullOrEmpty(leadername) || leadername != sender.LeaderName) ? true : false;

            if (success)
            {
                // Did you beat him?
                if (Globals.UserID == Convert.ToInt32(sender.LeaderID))
                {
                    this.LeaderPanel.labelOvertake.Text = "YOU'RE THE CURRENT POINTS LEADER!!!";
                }
                else
                {
                    //if new leader >> update settings and start calculating days needed from this date
                    //if old leader >> continue calculating leader projected points based on date stored in settings

                    if (newLeader)
                    {
                       // For a new leader the baseline resets to today's date and current points,
                       // so on that first day the leader's computed rate comes out as 0.
                       leaderdate = DateTime.Now.Date;
                        leaderpoints = sender.LeaderPoints;

                        //update app settings
                        RepSettings.Default.LeaderName = sender.LeaderName;
                        RepSettings.Default.LeaderDate = leaderdate;
                        RepSettings.Default.LeaderPoints = leaderpoints;
                        // Saved so the baseline survives restarts and the leader's rate is
                        // measured over all the days since first seen.
                        RepSettings.Default.Save();

                    }

                    //Calculate the date when current mine will overtake him
                    bool sameRate = false;
                    int daysToOvertake = 0;
                    int pointsToOvertake;
                    TimeSpan diff;
                    int averagePoints = 0;
                    int lastRepPoints = WpfGlobals.Scraper.Reputations.GetLatestPointValue(RepCategory.Total);
                    // The gap to close; with the leader at 20,500 and you at 15,500 it is 5,000.
                    pointsToOvertake = sender.LeaderPoints - lastRepPoints;
                    // Compares the current time with a midnight date, so TotalDays includes the
                    // elapsed part of today and is above 0 soon after a new baseline.
                    diff = DateTime.Now - leaderdate;
                    daysToOvertake = 0;
                    int leaderDailyAvg=0;
                    if (diff.TotalDays > 0 )
                    {
                       // Leader's rate since the baseline, rounded up: 20,000 stored ten days ago
                       // and 20,500 now gives ceil(500 / 10) = 50 per day.
                       leaderDailyAvg = (int)(Math.Ceiling((sender.LeaderPoints - leaderpoints) / diff.TotalDays));
                       averagePoints = WpfGlobals.Scraper.Reputations.GetDailyAverage(RepCategory.Total);
                       sameRate = (averagePoints == leaderDailyAvg);
                       // The gap divided by the difference in rates; with your average of 150
                       // against the leader's 50, 5,000 / 100 gives 50 days.
                       daysToOvertake = (int)(Math.Ceiling((Double)pointsToOvertake / (averagePoints - leaderDailyAvg)));
                    }
                    
                    // A positive day count shows a projected date. Otherwise sameRate chooses
                    // between the matching-pace and pulling-away messages, and a zero TotalDays
                    // leaves both false, which gives pulling away.
                    if (daysToOvertake > 0)
                    {
                        // AddDays works on the current time; the label shows only the date, in dd
                        // MMM yyyy form.
                        DateTime overtakeDate = DateTime.Now.AddDays(daysToOvertake);

                        LeaderPanel.labelOvertake.Text = string.Format(
                            "You will overtake {0} ({1:#,##0} pts) on {2}", 
                            sender.LeaderName, sender.LeaderPoints, overtakeDate.ToString("dd MMM yyyy"));
                    }
                    else if (sameRate)
                    {
                        LeaderPanel.labelOvertake.Text = string.Format("Forget it. {0} ({1:#,##0} pts) is matching your pace. You'll never catch him if you don't participate more.", sender.LeaderName, sender.LeaderPoints);
                    }
                    else
                    {
                        LeaderPanel.labelOvertake.Text = string.Format("Forget it. {0} ({1:#,##0} pts) is pulling away from you. You'll never catch him at the rate you're going.", sender.LeaderName, sender.LeaderPoints);
                    }
                }
            }
            else
            {
                // Got no data
                LeaderPanel.labelOvertake.Text = "Leader info scrape failed. No data.";
            }
        }
    }

    /// <summary>
    /// List whose item check boxes raise routed Checked and Unchecked events that bubble up to it;
    /// each one is turned into a single CheckedChanged event.
    /// </summary>
    public class CheckListBox : ListBox
    {
        /// <summary>
        /// Static constructor that overrides the metadata to make it derive from an existing ItemsControl type (optional).
        /// </summary>
        static CheckListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckListBox),
                    new FrameworkPropertyMetadata(typeof(CheckListBox)));
        }

        /// <summary>
        /// Raised when an item's check box (Themes/Generic.xaml) is checked or unchecked.
        /// </summary>
        public event EventHandler<CheckListBoxCheckedChangedEventArgs> CheckedChanged;

        public CheckListBox()
        {
            // Handlers are registered on the list itself, so one pair covers every item's check
            // box.
            AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
            AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
        }

        private void OnItemCheckChanged(object sender, RoutedEventArgs e)
        {
            // The item's IsChecked is brought in step with the box before handlers read it.
            BindingOperations.GetBindingExpression((DependencyObject)e.OriginalSource, ToggleButton.IsCheckedProperty)?.UpdateSource();
            // The event args carry no data, so subscribers such as the chart handler re-read all
            // the items.
            CheckedChanged?.Invoke(this, new CheckListBoxCheckedChangedEventArgs());
        }
    }

    public class CheckListBoxCheckedChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Row for the current-points grid, holding preformatted strings; each setter raises
    /// PropertyChanged with its property name so bound cells refresh.
    /// </summary>
    public class CurrentPointsItem : INotifyPropertyChanged
    {
        //*** Implement INotifyPropertyChanged interface ***
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // lead to a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        string m_categoryName = "";
        public string CategoryName
        {
            get { return m_categoryName; }
            set
            {
                m_categoryName = value;
                OnPropertyChanged("CategoryName");
            }
        }

        string m_pointsValue = "";
        public string PointsValue
        {
            get { return m_pointsValue; }
            set
            {
                m_pointsValue = value;
                OnPropertyChanged("PointsValue");
            }
        }

        string m_pointsAvg = "";
        public string PointsAvg
        {
            get { return m_pointsAvg; }
            set
            {
                m_pointsAvg = value;
                OnPropertyChanged("PointsAvg");
            }
        }
    }
}
