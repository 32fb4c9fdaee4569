using System;
using System.Net;
using System.Threading;
using HtmlAgilityPack;

namespace ReputationLib
{
    /// <summary>
    /// Loads the first page of the members list ordered by reputation and reads the top member's
    /// name, points and member number. Results arrive only through events, raised on the scraper
    /// thread, so UI handlers must marshal back to their own thread.
    /// </summary>
    public class ScrapeLeader
    {
        #region properties
        public Thread ScraperThread { get; private set; }
        public string LeaderName { get; private set; }
        public int LeaderPoints { get; private set; }
        public string LeaderID { get; private set; }

        private HttpStatusCode m_scrapeStatus;

        // the handlers are initialized with empty delegates, avoiding nulls
        public event ScraperEventHandler ScrapeComplete = new ScraperEventHandler((object a, ScrapeEventArgs b) => { });
        public event ScraperEventHandler ScrapeProgress = new ScraperEventHandler((object a, ScrapeEventArgs b) => { });
        public event ScraperEventHandler ScrapeFail = new ScraperEventHandler((object a, ScrapeEventArgs b) => { });
        #endregion

        #region constructor
        public ScrapeLeader()
        {
            LeaderName = "";
            LeaderPoints = 0;
        }
        #endregion
        
        #region BrowseToUrl
        /// <summary>
        /// called via separate thread to browse to a specified URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public HtmlDocument BrowseToUrl(string url)
        {
            // A non-OK status returns no document, so the caller reports the failure once. After
            // an exception the document stays null.
            HtmlWeb web = null;
            HtmlDocument document = null;

            try
            {
                web = new HtmlWeb();
                web.UseCookies = false;
                web.UsingCache = false;
                web.PreRequest = BeforeRequest;
                document = web.Load(url);
                document.OptionFixNestedTags = true;
                m_scrapeStatus = web.StatusCode;

                if (m_scrapeStatus != HttpStatusCode.OK)
                    document = null;
            }
            catch (Exception)
            {
                // the document stays null and the caller reports the failure
            }

            return document;

        } // End BrowseToUrl
        #endregion

        #region BeforeRequest
        /// <summary>
        /// HtmlWeb calls this before every request, and returning false would cancel the request.
        /// It sets a browser user-agent and a 60-second timeout, given in milliseconds.
        /// </summary>
        public bool BeforeRequest(HttpWebRequest request)
        {
            // mimick firefox
            request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.0; en-US; rv:1.9.0.19) Gecko/2010031422 Firefox/3.0.17";
            request.Timeout = 60000;
            return true;
        }
        #endregion

        #region ScrapeWebPage
        /// <summary>
        /// main interface to call to scrape the codeproject reputation leader
        /// </summary>
        public void ScrapeWebPage()
        {
            // if the thread exists and state is running, kill it
            if (ScraperThread != null)
            {
                if (ScraperThread.IsAlive)
                {
                    try
                    {
                        // The abort is delivered as ThreadAbortException: while the page loads it
                        // ends the thread without an event; while it is read, FindLeader's catch
                        // raises ScrapeFail before the exception continues.
                        ScraperThread.Abort();
                    }
                    catch (Exception)
                    {
                        // already ended
                    }
                }

                ScraperThread = null;
            }

            // New threads are foreground by default, so a request in flight keeps the process
            // alive until it ends or times out.
            ScraperThread = new Thread(new ThreadStart(ScrapeLeaderPage));
            ScraperThread.Start();
        } // End ScrapeWebPage

        private void ScrapeLeaderPage()
        {
            FindLeader();
        }
        #endregion

        #region Abort
        public void Abort ()
        {
            if ( ScraperThread != null )
                if ( ScraperThread.IsAlive )
                    ScraperThread.Abort();
        }
        #endregion

        #region scrape event handling
        private void RaiseEventThreadComplete()
        {
            // raise the event and pass in the data object
            ScrapeComplete(this, new ScrapeEventArgs("Complete"));
        }

        private void RaiseEventThreadFail()
        {
            // raise the event and pass in the data object
            ScrapeFail(this, new ScrapeEventArgs("Failed"));
        }

        private void RaiseEventThreadProgress(string message)
        {
            // raise the event and pass in the data object
            ScrapeProgress(this, new ScrapeEventArgs(message));
        }

        #endregion

        #region FindLeader
        private void FindLeader()
        {
            // The list is sorted by reputation, so the first member entry on page 1 is the leader.
            string url = Globals.SiteUrl + @"script/Membership/Profiles.aspx?ml_ob=Reputation&mgtid=-1&mgm=False&pgnum=1";

            HtmlDocument hdoc = BrowseToUrl(url);

            if ( hdoc != null )
                FindLeader( hdoc );
            else
                RaiseEventThreadFail();
        }
        #endregion

        #region FindLeader (doc)
        private void FindLeader (HtmlDocument hdoc)
        {
            try
            {
                string data = hdoc.DocumentNode.OuterHtml;

                // The ids are found by plain text search of the raw HTML, with the quotes
                // included, so they only match as attribute values. A missing id gives "" without
                // raising ScrapeFail.
                LeaderName = FindElementID(data, @"""ctl00_MC_MR_ctl00_P_NameLnk""");
                int points;
                // Thousands separators are removed so "12,345" parses as 12345. If parsing fails,
                // LeaderPoints keeps its previous value.
                string total = FindElementID(data, @"""ctl00_MC_MR_ctl00_P_TotalRep""").Replace(",","");

                if (int.TryParse(total, out points))
                {
                    LeaderPoints = points;
                }

                FindLeaderID(data);

                RaiseEventThreadComplete();
            }
            catch (Exception)
            {
                RaiseEventThreadFail();
            }
        }
        #endregion

        #region FindLeaderID
        /// <summary>
        /// Skips the label plus one more character, then takes the text up to the next &lt;/div&gt;
        /// and strips CR/LF and tabs. If no &lt;/div&gt; follows, Substring throws and FindLeader
        /// reports a failure. A match at index 0 is ignored.
        /// </summary>
        private void FindLeaderID(string data)
        {
            string target = @"Member No. ";
            int pos = data.IndexOf(target);
            if (pos > 0)
            {
                pos += (target.Length + 1);
                int end = data.IndexOf(@"</div>", pos);
                LeaderID = data.Substring(pos, end - pos);
                LeaderID = LeaderID.Replace("\r\n", "").Replace("\t", "");
            }
        }
        #endregion

        #region FindElementID
        /// <summary>
        /// Returns the text between the first '&gt;' after the id and the next '&lt;', which is the
        /// inner text when the element has no child tags: id="x"&gt;Bob&lt;/a&gt; gives "Bob". A
        /// missing '&lt;' makes Substring throw.
        /// </summary>
        private string FindElementID(string data, string id)
        {
            string text = "";
            int pos = data.IndexOf(id);
            int end = 0;

            if (pos > 0)
            {
                pos = data.IndexOf(@">", pos);
                if (pos >= 0)
                {
                    pos++;
                    end = data.IndexOf(@"<", pos);
                    text = data.Substring(pos, end - pos);
                }
            }

            return text;
        }
        #endregion
    }
}
