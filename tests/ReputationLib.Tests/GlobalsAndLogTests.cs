/*
 * Tests three static helpers: Globals.Regress, ExternalProcess.Run with output capture, and
 * AppEventLog writing through the platform event log. ExternalProcess and AppEventLog keep static
 * state. For that reason the capture flag is reset in finally, and the log test points Mono's
 * event log at a folder of its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ReputationLib;
using Xunit;

namespace ReputationLib.Tests
{
    public class GlobalsAndLogTests
    {
        [Fact]
        public void RegressGivesTheLeastSquaresLine()
        {
            // The asserted line matches x taken as 0..4. Both series have squared deviations
            // summing to 10, so each sample variance is 10/4 = 2.5. The slope is 8/10 = 0.8, a = 3
            // - 0.8*2 = 1.4, and r = 8/10.
            double[] y = { 1, 3, 2, 5, 4 };
            double a = 0, b = 0;

            RegressionProcessInfo rpi = Globals.Regress(y);
            Globals.Regress(y, ref a, ref b);

            Assert.Equal(0.8, rpi.b, 10);
            Assert.Equal(1.4, rpi.a, 10);
            Assert.Equal((rpi.a, rpi.b), (a, b));
            Assert.Equal(Math.Sqrt(2.5), rpi.XStdDev, 10);
            Assert.Equal(Math.Sqrt(2.5), rpi.YStdDev, 10);
            Assert.Equal(0.8, rpi.PearsonsR, 10);
            Assert.Equal((1.0, 5.0), (rpi.YRangeL, rpi.YRangeH));
        }

        [Fact]
        public void ExternalProcessCapturesEachRunAfterAnAdminRun()
        {
            Assert.True(ExternalProcess.Run("/bin/true", "", true));
            ExternalProcess.CaptureStdOut = true;
            try
            {
                // Two runs show that StdOut holds only the latest run. Its text ends in \r\n
                // although echo writes \n. The 0.5 s sleep bounds ExecutionTime from below.
                for (int run = 0; run < 2; run++)
                {
                    Assert.True(ExternalProcess.Run("/bin/sh", "-c \"sleep 0.5; echo out\""));
                    Assert.Equal("out\r\n", ExternalProcess.StdOut.ToString());
                    Assert.InRange(ExternalProcess.ExecutionTime, TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(30));
                }
            }
            finally
            {
                ExternalProcess.CaptureStdOut = false;
            }
        }

        [Fact]
        public void AppEventLogWritesToTheEventLogAtItsLevel()
        {
            string folder = Path.Combine(Path.GetTempPath(), "replib-eventlog-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
            string id = Guid.NewGuid().ToString("N");

            AppEventLog.PreInit();
            Assert.Equal(LogErrors.NoServiceName, AppEventLog.Initialize("", LogLevel.Info));
            Assert.Equal(LogErrors.Success, AppEventLog.Initialize("RepLibTests", LogLevel.Info));
            // Before Start, sending is refused with LogNameIsNull. At level Info the verbose entry
            // is dropped, and the plain one is logged as Information.
            Assert.Equal(LogErrors.LogNameIsNull, AppEventLog.SendToLog("before start " + id));
            Assert.Equal(LogErrors.Success, AppEventLog.Start());
            AppEventLog.SendToLog("plain " + id);
            AppEventLog.SendToLog("info " + id, LogLevel.Info);
            AppEventLog.SendToLog("verbose " + id, LogLevel.Verbose);
            AppEventLog.SendErrorToLog("error " + id);

            var written = new EventLog("Application").Entries.Cast<EventLogEntry>()
                .Where(e => e.Source == "RepLibTests" && e.Message.EndsWith(id))
                .Select(e => e.EntryType + " " + e.Message.Replace(" " + id, ""));
            Assert.Equal(new[] { "Information plain", "Information info", "Error error" }, written);
        }
    }
}
