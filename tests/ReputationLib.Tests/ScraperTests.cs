/*
 * Exercises RepScraper and ScrapeLeader against the site and database from RepSiteFixture. Each
 * test picks a member id through the static Globals.UserID, clears that member's rows with Sql and
 * seeds history where needed. It then checks both the stored rows and the in-memory Reputations.
 * Scrape turns the event-based scrape into a blocking call. Static settings changed by a test are
 * restored in finally, because every class in the collection shares them.
 */
using System;
using System.Linq;
using System.Threading;
using ReputationLib;
using Xunit;
using static ReputationLib.Tests.RepSiteFixture;

namespace ReputationLib.Tests
{
    /// <summary>
    /// Classes in the RepSite collection share one fixture instance, and xUnit runs them one at a
    /// time, which matters because they all change the static Globals.
    /// </summary>
    [CollectionDefinition("RepSite")]
    public class RepSiteCollection : ICollectionFixture<RepSiteFixture> { }

    [Collection("RepSite")]
    public class ScraperTests
    {
        private readonly RepSiteFixture m_site;

        public ScraperTests(RepSiteFixture site)
        {
            m_site = site;
        }

        /// <summary>
        /// Returns null when ScrapeComplete fires and the failure message when ScrapeFail fires;
        /// either event releases the wait, and if no event arrives within 30 s the test fails.
        /// </summary>
        private static string Scrape(RepScraper scraper)
        {
            string failed = null;
            var done = new ManualResetEvent(false);
            scraper.ScrapeComplete += (s, e) => done.Set();
            scraper.ScrapeFail += (s, e) => { failed = e.Message; done.Set(); };
            scraper.ScrapeWebPage();
            Assert.True(done.WaitOne(30000), "no scrape event");
            return failed;
        }

        /// <summary>
        /// Convert.ToInt32 accepts whatever numeric type the provider returns for COUNT or MAX.
        /// </summary>
        private static int Stored(string sql, params object[] values)
        {
            return Convert.ToInt32(Sql(sql, values));
        }

        [Fact]
        public void ScrapeStoresOneRowPerCategoryWithPointsEarned()
        {
            Globals.UserID = 1001;
            Sql("DELETE FROM Reputations WHERE rep_member_id = @p0", 1001);
            Sql("INSERT INTO Reputations VALUES (@p0, 'Total', 3800, 0, @p1)", 1001, DateTime.Now.AddDays(-1));
            Sql("INSERT INTO Reputations VALUES (@p0, 'Total', 3850, 0, @p1)", 1001, DateTime.Now.Date);
            var scraper = new RepScraper(false);

            // The seeded row at exactly midnight is excluded by the strict > in the count, so 8
            // means one new row per category; 65 is 3865 - 3800.
            Assert.Null(Scrape(scraper));

            // points earned count from the previous day, not from today's earlier scrape
            Assert.Equal(8, Stored("SELECT COUNT(*) FROM Reputations WHERE rep_member_id = @p0 AND rep_time_scraped > @p1", 1001, DateTime.Now.Date));
            Assert.Equal(2000, Stored("SELECT MAX(rep_value) FROM Reputations WHERE rep_member_id = @p0 AND rep_category = 'Participant'", 1001));
            Assert.Equal(65, Stored("SELECT MAX(rep_points_earned) FROM Reputations WHERE rep_member_id = @p0 AND rep_category = 'Total'", 1001));
            Assert.Equal(8, scraper.Reputations.Count);
            Assert.Equal(3865, scraper.Reputations.GetLatestPointValue(RepCategory.Total));
        }

        [Fact]
        public void UnreadablePageFailsAndStoresNothing()
        {
            // Member 5 makes the scrape fail, so the test can check that nothing is stored.
            Globals.UserID = 5;
            Sql("DELETE FROM Reputations WHERE rep_member_id = @p0", 5);
            var scraper = new RepScraper(false);

            Assert.NotNull(Scrape(scraper));

            Assert.Equal(0, Stored("SELECT COUNT(*) FROM Reputations WHERE rep_member_id = @p0", 5));
            Assert.Empty(scraper.Reputations);
        }

        /// <summary>
        /// Seeds rows for member 1002 only; earned defaults to 7, the value AdjustExistingDbTotals
        /// later expects on every row.
        /// </summary>
        private static void Insert(RepCategory category, DateTime time, int value, int earned = 7)
        {
            Sql("INSERT INTO Reputations VALUES (@p0, @p1, @p2, @p3, @p4)", 1002, category.ToString(), value, earned, time);
        }

        [Fact]
        public void StoredHistoryGivesChangesAveragesAndPeriodPoints()
        {
            DateTime today = DateTime.Now.Date;
            DateTime week = today.WeekStartDate(), month = new DateTime(today.Year, today.Month, 1), year = new DateTime(today.Year, 1, 1);
            Globals.UserID = 1002;
            Sql("DELETE FROM Reputations WHERE rep_member_id = @p0", 1002);
            Insert(RepCategory.Total, today.AddDays(-3).AddHours(9), 100);
            Insert(RepCategory.Total, today.AddDays(-1).AddHours(9), 200);
            Insert(RepCategory.Total, today.AddDays(-1).AddHours(21), 250);
            Insert(RepCategory.Total, today.AddHours(1), 300);
            Insert(RepCategory.Author, week.AddDays(-1), 100);
            Insert(RepCategory.Author, today.AddHours(1), 160);
            Insert(RepCategory.Editor, month.AddDays(-1), 500);
            Insert(RepCategory.Editor, today.AddHours(1), 800);
            Insert(RepCategory.Debator, year.AddDays(-1), 50);
            Insert(RepCategory.Debator, today.AddHours(1), 95);

            var history = new RepScraper(true).Reputations;

            // Each change is taken from the last value of an earlier day. The first 100 starts at
            // 0, then 200 - 100 = 100, the evening 250 - 100 = 150, and today's 300 - 250 = 50.
            // The daily average of 66 matches 300 - 100 = 200 over 3 days, truncated.
            Assert.Equal(new[] { 0, 100, 150, 50 }, history.Where(i => i.Category == RepCategory.Total).Select(i => i.ChangeValue));
            Assert.Equal(300, history.GetLatestPointValue(RepCategory.Total));
            Assert.Equal(66, history.GetDailyAverage(RepCategory.Total));
            Assert.Equal(0, history.GetLatestPointValue(RepCategory.Organiser));

            int earned, projected;
            // Each period earns the latest value minus the last value before the period starts.
            // The projection scales that by the period length over the days elapsed including
            // today, for example 60 * 7 / 3 = 140 on the week's third day.
            history.GetCurrentPeriodPoints(RepPeriod.Week, RepCategory.Author, out earned, out projected);
            Assert.Equal(60, earned);
            Assert.Equal((int)Math.Round(60 * 7.0 / ((today - week).Days + 1)), projected);
            history.GetCurrentPeriodPoints(RepPeriod.Month, RepCategory.Editor, out earned, out projected);
            Assert.Equal(300, earned);
            history.GetCurrentPeriodPoints(RepPeriod.Year, RepCategory.Debator, out earned, out projected);
            Assert.Equal(45, earned);
            Assert.Equal((int)Math.Round(45 * 365.0 / ((today - year).Days + 1)), projected);

            // the db1 switch keeps the stored points earned
            Globals.AdjustExistingDbTotals = true;
            try
            {
                history.GetData();
                Assert.All(history, i => Assert.Equal(7, i.ChangeValue));
            }
            finally
            {
                Globals.AdjustExistingDbTotals = false;
            }
        }

        /// <summary>
        /// Waits on ScraperThread rather than on the events, then reports how many times each event
        /// fired.
        /// </summary>
        private static (int complete, int fail, ScrapeLeader leader) ScrapeLeader()
        {
            int complete = 0, fail = 0;
            var leader = new ScrapeLeader();
            leader.ScrapeComplete += (s, e) => complete++;
            leader.ScrapeFail += (s, e) => fail++;
            leader.ScrapeWebPage();
            Assert.True(leader.ScraperThread.Join(30000));
            return (complete, fail, leader);
        }

        [Fact]
        public void LeaderIsReadFromTheSite()
        {
            var result = ScrapeLeader();

            Assert.Equal((1, 0), (result.complete, result.fail));
            Assert.Equal("Ada Leader", result.leader.LeaderName);
            Assert.Equal(1234567, result.leader.LeaderPoints);
            Assert.Equal("48", result.leader.LeaderID);
        }

        [Fact]
        public void LeaderPageWithErrorStatusOnlyFails()
        {
            string site = Globals.SiteUrl;
            // An unknown path under the site gives an error status, which must raise ScrapeFail
            // alone.
            Globals.SiteUrl = site + "missing/";
            try
            {
                var result = ScrapeLeader();
                Assert.Equal((0, 1), (result.complete, result.fail));
            }
            finally
            {
                Globals.SiteUrl = site;
            }
        }
    }
}
