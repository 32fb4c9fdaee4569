namespace ReputationScraper
{
	using ReputationLib;
	using System;
	using System.ComponentModel;
	using System.ServiceProcess;
	using System.Threading;

	/// <summary>
	/// Runs the schedule on its own worker thread so OnStart can return to the service control
	/// manager right away.
	/// </summary>
	public class RepScraperService : WinServiceBase
	{

		private IContainer components;
		private Thread m_thread;
		private bool m_scraping;
		private ServiceState m_serviceState;
		private int m_threadAbortInfo;

		private RepScraper m_repScraper = new RepScraper(false);
		private TimeSpan m_scrapeTime = new System.TimeSpan(23, 0, 0);	// Scrape at 11:00 PM

		#region private methods

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ServiceName = "Reputationator_Service";
		}

		public RepScraperService()
		{
			InitializeComponent();

			// The event log must be initialised before anything below can log through it.
			AppEventLog.Initialize(this.ServiceName, LogLevel.Error);
			AppEventLog.Start();
			
			// Can pause and continue a running service
			CanPauseAndContinue = true;
			CanStop = true;
		}

		/// <summary>
		/// Starts the service in-process; named apart from OnStart so mono-service's look-up of
		/// OnStart by name finds only the override.
		/// </summary>
		public void Start()
		{
			OnStart(null);
		}

		protected override void OnStart(string[] args)
		{
			// Settings are loaded before the schedule thread starts, because it reads
			// Globals.Interval and Globals.TimeToScrape straight away.
			GetConfiguration();

			m_repScraper.ScrapeComplete += new ScraperEventHandler(m_repScraper_ScrapeComplete);
			m_repScraper.ScrapeFail += new ScraperEventHandler(m_repScraper_ScrapeFail);
			m_serviceState = ServiceState.Running;
			m_scraping = false;

			m_thread = new Thread(RunSchedule);
			m_thread.Start();
		}

		protected override void OnStop()
		{
			m_repScraper.ScrapeComplete -= new ScraperEventHandler(m_repScraper_ScrapeComplete);
			m_repScraper.ScrapeFail -= new ScraperEventHandler(m_repScraper_ScrapeFail);
			// The state change goes first; the abort then ends RunSchedule through its
			// ThreadAbortException handler.
			m_serviceState = ServiceState.Stopped;

			m_thread.Abort(m_threadAbortInfo);
		}

		protected override void OnPause()
		{
			// Pausing only stops new scrapes from starting. A scrape already running goes on, and
			// the thread keeps polling.
			m_serviceState = ServiceState.Paused;
			base.OnPause();
		}
	   
		protected override void OnContinue()
		{
			// Settings are reloaded on resume, so edited values take effect without reinstalling.
			GetConfiguration();
			m_serviceState = ServiceState.Running;
			base.OnContinue();
		}

		private void GetConfiguration()
		{
			// Load user settings
			RepSettings.Default.Reload();

			// Copy user settings to global values.
			// The idea here is that if someone changes the settings (but not via the 
			// dashboard) and tells the service to reload the settings, the globals will
			// still be transfered to the settings if the user deletes the user config file.
			// We won't have to re-create the user settings by stopping, uninstalling, etc.
			Globals.ConnectionString = RepSettings.Default.ConnectionString;
			Globals.ProviderName = RepSettings.Default.ProviderName;
			Globals.SiteUrl = RepSettings.Default.SiteUrl;
			Globals.UserID = RepSettings.Default.UserID;
			Globals.TimeToScrape = RepSettings.Default.ScrapeTime;
			Globals.Interval = RepSettings.Default.Interval;
		}

		/// <summary>
		/// Clearing the flag lets the schedule loop start the next scrape when it is due.
		/// </summary>
		private void m_repScraper_ScrapeFail(object sender, ScrapeEventArgs e)
		{
			m_scraping = false;
			AppEventLog.SendToLog("Scrape Failed!");
		}

		private void m_repScraper_ScrapeComplete(object sender, ScrapeEventArgs e)
		{
			m_repScraper.ClearItems();
			m_scraping = false;
			AppEventLog.SendToLog("Scrape Complete!");
		}

		/// <summary>
		/// Intervals of 0 or below become 24 hours, and anything above 24 is capped at 24. Ticks ==
		/// 0 means no scrape yet. Example: with a scrape time of 15:30 and an interval of 4,
		/// initialHr = 15 % 4 = 3, so the candidates run 00:30, 03:30, 07:30, and so on, each
		/// checked until one falls after now.
		/// </summary>
		private DateTime CalculateNextScrapeTime(DateTime lastScrape, int hours)
		{
			DateTime nextScrape;

			// round to 24 hours if the hours is 0.
			// don't allow scrapes less than once per day for now.
			hours = (hours <= 0) ? 24 : (Math.Min(hours, 24));

			if (lastScrape.Ticks == 0)
			{
				// We haven't scrapped yet, so start at the right time
				lastScrape = DateTime.Now;
				int initialHr;
				nextScrape = lastScrape.Date.AddMinutes(Globals.TimeToScrape.Minutes);
				initialHr = Globals.TimeToScrape.Hours % hours;

				while (nextScrape <= lastScrape)
				{
					// Make sure we don't overrun - use safe loop, if we are at midnight
					// then apply the hr offset, but if we are at any other hour, 
					// apply the interval.
					if (nextScrape.Hour == 0)
					{
						nextScrape = nextScrape.AddHours(initialHr == 0 ? hours : initialHr);
					}
					else
					{
						nextScrape = nextScrape.AddHours(hours);
					}
				}
			}
			else
			{
				// Later scrapes are spaced from the last planned time, not from when the scrape
				// finished; slots already past (a pause, a long scrape) are skipped.
				nextScrape = lastScrape.AddHours(hours);
				while (nextScrape <= DateTime.Now)
					nextScrape = nextScrape.AddHours(hours);
			}

			return nextScrape;
		}

		private void RunSchedule()
		{
			// Tick 0 tells CalculateNextScrapeTime to work out the first slot from the configured
			// time of day.
			DateTime nextScrapeTime = new DateTime(0);

			nextScrapeTime = CalculateNextScrapeTime(nextScrapeTime, Globals.Interval);
			AppEventLog.SendToLog(string.Format("First scrape on {0}", nextScrapeTime.ToString("MM/dd/yyyy  HH:mm")));

			int sleepMs = 1000 * 1;

			try
			{
				while (true)
				{
					// if we aren't in the middle of a scrape, and it's time to 
					// scrape, then start one up.
					if ((DateTime.Now > nextScrapeTime) && !m_scraping && (m_serviceState == ServiceState.Running))
					{
						// The flag is set before the scrape is started, and the completion or
						// failure handler clears it, so two scrapes never overlap.
						m_scraping = true;
						m_repScraper.ScrapeWebPage();
						nextScrapeTime = CalculateNextScrapeTime(nextScrapeTime, Globals.Interval);
						AppEventLog.SendToLog(string.Format("Scraping - next scrape on {0}", nextScrapeTime.ToString("MM/dd/yyyy  HH:mm")));
					}
					else
					{
						// The loop polls once per second while idle or paused.
						Thread.Sleep(sleepMs);
					}
				}
			}
			catch (ThreadAbortException)
			{
				AppEventLog.SendToLog("Thread aborted");
			}
			catch (Exception ex)
			{
				AppEventLog.SendErrorToLog(ex.Message);
			}
		}
		#endregion
	}
}
