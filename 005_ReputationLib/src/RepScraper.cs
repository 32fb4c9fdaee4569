using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using HtmlAgilityPack;

namespace ReputationLib
{
    /// <summary>
    /// Scrapes the reputation of member Globals.UserID from the member's page, one value per
    /// category, stores it and adds it to Reputations. The work runs on its own thread and the
    /// results arrive through events raised on that thread.
    /// </summary>
    public class RepScraper
    {
        private Thread ScraperThread { get; set; }
        public RepItemCollection Reputations { get; private set; }

        // the handlers are initialized with empty delegates, avoiding nulls
        public event ScraperEventHandler ScrapeComplete = new ScraperEventHandler((object a, ScrapeEventArgs b) => { });
        public event ScraperEventHandler ScrapeProgress = new ScraperEventHandler((object a, ScrapeEventArgs b) => { });
        public event ScraperEventHandler ScrapeFail = new ScraperEventHandler((object a, ScrapeEventArgs b) => { });

        /// <summary>
        /// With loadData the member's stored history is loaded straight away.
        /// </summary>
        public RepScraper(bool loadData)
        {
            Reputations = new RepItemCollection();
            if (loadData)
                Reputations.GetData();
        }

        public void ClearItems()
        {
            Reputations.Clear();
        }

        public void ScrapeWebPage()
        {
            // a scrape still running is abandoned for the new one
            if (ScraperThread != null && ScraperThread.IsAlive)
                ScraperThread.Abort();

            ScraperThread = new Thread(new ThreadStart(ScrapeUser));
            ScraperThread.Start();
        }

        /// <summary>
        /// The member page holds each category's value in the element with id
        /// "ctl00_MC_Rep_" + category name. A page that cannot be loaded or lacks a category
        /// raises ScrapeFail and stores nothing.
        /// </summary>
        private void ScrapeUser()
        {
            List<RepItem> items = new List<RepItem>();

            try
            {
                string url = string.Format("{0}script/Membership/View.aspx?mid={1}", Globals.SiteUrl, Globals.UserID);
                ScrapeProgress(this, new ScrapeEventArgs("Loading " + url));

                // loaded as the leader's page is, with its user agent and timeout
                HtmlDocument hdoc = new ScrapeLeader().BrowseToUrl(url);
                if (hdoc == null)
                    throw new WebException(url + " could not be loaded");

                // whole seconds, as the database keeps them
                DateTime now = DateTime.Now;
                now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));

                foreach (RepCategory category in Enum.GetValues(typeof(RepCategory)))
                {
                    if (category == RepCategory.Unknown)
                        continue;

                    HtmlNode node = hdoc.GetElementbyId("ctl00_MC_Rep_" + category);
                    if (node == null)
                        throw new FormatException(string.Format("{0} holds no {1} reputation", url, category));

                    items.Add(new RepItem()
                    {
                        CPUserID = Globals.UserID,
                        Category = category,
                        Value = int.Parse(node.InnerText.Replace(",", "").Trim()),
                        TimeScraped = now
                    });
                }

                RepStore.Save(items);
            }
            catch (Exception ex)
            {
                ScrapeFail(this, new ScrapeEventArgs(ex.Message));
                return;
            }

            Reputations.AddRange(items);
            ScrapeComplete(this, new ScrapeEventArgs("Complete"));
        }
    }
}
