/*
 * Builds a throwaway service folder and starts the service through mono-service with its event log
 * sent into that folder. It polls the database until the scrape stores its rows, then stops the
 * service with SIGTERM to the pid in the lock file. The class fixture must run first: it sets
 * Globals.SiteUrl, which Folder writes into the config, and it provides Sql for the polling.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ReputationLib.Tests;
using Xunit;

namespace ReputationScraper.Tests
{
    /// <summary>
    /// Runs the service as the README does, under mono-service, from a copy of the test's folder
    /// whose ReputationScraper.exe.config names the stand-in site's address and a scrape due at the
    /// next whole minute.
    /// </summary>
    public class ServiceTests : IClassFixture<RepSiteFixture>
    {
        private static string Folder()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Solution.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            // Each setting is found by its name attribute; Single throws if App.config lacks one
            // or repeats it.
            XDocument config = XDocument.Load(Path.Combine(root, "006_ReputationScraper", "App.config"));
            Action<string, string> set = (name, value) => config.Descendants("setting")
                .Single(s => (string)s.Attribute("name") == name).Element("value").Value = value;
            set("SiteUrl", ReputationLib.Globals.SiteUrl);
            set("ScrapeTime", new TimeSpan(0, DateTime.Now.AddMinutes(1).Minute, 0).ToString());
            set("Interval", "1");

            string folder = Path.Combine(Path.GetTempPath(), "repsvc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            config.Save(Path.Combine(folder, "ReputationScraper.exe.config"));
            return folder;
        }

        private static void Run(string file, string arguments, string eventLog)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false };
            // Mono's event log goes to a folder chosen per process through this variable, so the
            // service's entries land in the test folder.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + eventLog;
            Process.Start(start).WaitForExit();
        }

        [Fact]
        public void ServiceScrapesWhenTheScrapeIsDueAndStops()
        {
            string folder = Folder(), lockFile = Path.Combine(folder, "service.lock"), log = Path.Combine(folder, "eventlog");
            RepSiteFixture.Sql("DELETE FROM Reputations WHERE rep_member_id = @p0", 7741);

            Run("mono-service", string.Format("-l:{0} -d:{1} ReputationScraper.exe", lockFile, folder), log);
            int rows = 0;
            try
            {
                // Polls once a second, for up to about 100 s, until the 8 rows appear.
                for (int i = 0; i < 100 && rows < 8; i++)
                {
                    Thread.Sleep(1000);
                    rows = Convert.ToInt32(RepSiteFixture.Sql("SELECT COUNT(*) FROM Reputations WHERE rep_member_id = @p0", 7741));
                }
            }
            finally
            {
                // Stopping runs even when the polling fails, and then waits up to 10 s for the
                // service to remove its lock file.
                Run("kill", "-TERM " + File.ReadAllText(lockFile).Trim(), log);
                for (int i = 0; i < 50 && File.Exists(lockFile); i++)
                    Thread.Sleep(200);
            }

            Assert.Equal(8, rows);
            Assert.Equal(18010, Convert.ToInt32(RepSiteFixture.Sql("SELECT rep_value FROM Reputations WHERE rep_member_id = @p0 AND rep_category = 'Total'", 7741)));
            Assert.False(File.Exists(lockFile), "the service did not stop");
            // The variable is set in this process too, so EventLog reads the folder the service
            // wrote to.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
            var messages = new EventLog("Application").Entries.Cast<EventLogEntry>()
                .Where(e => e.Source == "Reputationator_Service").Select(e => e.Message).ToList();
            Assert.StartsWith("First scrape on", messages.First());
            Assert.Contains("Scrape Complete!", messages);
            Directory.Delete(folder, true);
        }
    }
}
