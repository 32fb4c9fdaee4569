/*
 * Runs a domain session's spreadsheet export end to end against the in-process ExcelHost
 * application, then reads the written cells back. The constructor builds a session holding one
 * completed measurement, which has a single dose value and a two-sample waveform. The fact then
 * connects and exports in the default, XiView and Custom formats. Run turns each asynchronous
 * export into a blocking call by waiting on the controller's completion and error events.
 * ExcelApplication.Quit in both the constructor and Dispose keeps an application left running by
 * one test out of the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ExcelHost;
using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.Session;
using Xunit;
using static Seldanor.View.Domain.Tests.TestHelpers;

namespace Seldanor.View.Domain.Tests
{
    public class SpreadsheetTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so NewDomain has already cleared the
        /// synchronization context when the session controller is added.
        /// </summary>
        private readonly SelvoDorDomain domain = NewDomain();
        private readonly ISessionController session;
        private readonly ISpreadsheetController spreadsheet;

        public SpreadsheetTests()
        {
            // Quitting first means Connect in the fact starts with no application left over, so
            // Workbooks[0] is this test's workbook.
            ExcelApplication.Quit();
            session = domain.SessionsHandler.AddSessionController(string.Empty, null);
            spreadsheet = domain.SpreadsheetController;
            // The same value object fills both value lists of the measurement; its 1.5 and "Gy"
            // are what the dose columns are later checked against, and "dose" is the key offered
            // for custom export.
            var value = new MeasurementValue("Dose", "dose", "Gy", 1.5m, 2, default(KeyValuePair<string, string>), null, false);
            // Two samples, at times 0 and 100 with rates 4 and 5; row 3 of the waveform sheet is
            // expected to hold the second one, 100 and 5.
            var waveform = new Waveform("Gy/s", "DoseRate", "Dose rate", 10, new[] { 0f, 100f }, new[] { 4f, 5f }, 2, 0, null);
            session.AddMeasurement(new X2Measurement("m1", 1, MeasurementType.Completed, new DateTime(2024, 1, 2, 3, 4, 5), "X2Probe",
                "Probe", null, new List<MeasurementValue> { value }, new List<MeasurementValue> { value }, new List<Waveform> { waveform },
                null, null, null, default(KeyValuePair<string, string>), false, "note"), false);
        }

        public void Dispose()
        {
            domain.Dispose();
            ExcelApplication.Quit();
        }

        /// <summary>The values of a row, from column 1 to its last used column.</summary>
        private static object[] Row(Worksheet sheet, int row)
        {
            // Only columns 1 to 20 are scanned and the last non-null one is kept; an empty row
            // gives 0 and so an empty array, and null gaps before the last used column come back
            // as nulls.
            var last = Enumerable.Range(1, 20).LastOrDefault(column => sheet[row, column] != null);
            return Enumerable.Range(1, last).Select(column => sheet[row, column]).ToArray();
        }

        private void Run(Action export)
        {
            var done = new ManualResetEventSlim();
            Exception error = null;
            Action completed = () => done.Set();
            // A failure also sets the event, so the wait ends at once; the exception is kept and
            // asserted only after both handlers are removed, so a later Run never signals through
            // an old handler.
            Action<Exception, string> failed = (e, m) => { error = e; done.Set(); };
            spreadsheet.TaskCompleted += completed;
            spreadsheet.ErrorOccurred += failed;
            export();
            // Ten seconds is the limit; a timeout fails the test here.
            Assert.True(done.Wait(10000));
            spreadsheet.TaskCompleted -= completed;
            spreadsheet.ErrorOccurred -= failed;
            Assert.Null(error);
        }

        [Fact]
        public void ExportsTheSelectedWaveformAndTheSessionInEachFormat()
        {
            spreadsheet.Connect();
            Assert.True(spreadsheet.Connected);
            // The measurement table goes to the first sheet, while the graph export below adds a
            // second sheet for the waveform.
            var sheet = ExcelApplication.Running.Workbooks[0].Worksheets[0];
            var date = new DateTime(2024, 1, 2, 3, 4, 5);

            Run(() => spreadsheet.ExportX2GraphToSpreadsheet(session.SelectedMeasurement));
            var waveformSheet = ExcelApplication.Running.Workbooks[0].Worksheets[1];
            Assert.Equal(new object[] { "Time [ms]", "Dose rate [Gy/s]" }, Row(waveformSheet, 1));
            Assert.Equal(new object[] { 100f, 5f }, Row(waveformSheet, 3));

            // The second export with the default format must not add rows: UsedRows stays at 2
            // (header plus one measurement), so an already exported measurement is skipped.
            Run(() => spreadsheet.ExportMeasurements(session.Session.Measurements, session.Session));
            Run(() => spreadsheet.ExportMeasurements(session.Session.Measurements, session.Session));
            Assert.Equal(new object[] { "No", "Sensor", "Date", "Time", "Dose", "Unit", "S/N", "Comment" }, Row(sheet, 1));
            Assert.Equal(new object[] { 1, "Probe", date.ToShortDateString(), date.ToLongTimeString(), 1.5m, "Gy", "", "note" }, Row(sheet, 2));
            Assert.Equal(2, sheet.UsedRows);

            spreadsheet.ExportFormat = ExcelExportFormat.XiView;
            // Clearing the history makes the measurement count as unexported again, so the XiView
            // export writes it once more, at row 4, below the rows already used.
            spreadsheet.ClearExportHistory();
            Run(() => spreadsheet.ExportMeasurements(session.Session.Measurements, session.Session));
            Assert.Equal(new object[] { date.ToShortDateString(), date.ToLongTimeString(), "Probe", "Dose", 1.5m, "Gy" }, Row(sheet, 4));

            spreadsheet.ExportFormat = ExcelExportFormat.Custom;
            // Offered keys are the fixed columns followed by the session's value keys, here only
            // "dose".
            var offered = CustomExportItemHelpers.CreateCustomExportDynamicItems(null, session.Session);
            Assert.Equal(new[] { "No", "Sensor", "Date", "Time", "S/N", "Comment", "dose" }, offered.Select(it => it.Key));
            // With just two columns chosen and units in the header, the header reads "Dose [Gy]"
            // and the data row carries the bare 1.5.
            spreadsheet.ColumnsToExportKeys = new[] { "Comment", "dose" };
            spreadsheet.UnitsExcelExport = UnitsExcelExport.InHeader;
            spreadsheet.ClearExportHistory();
            Run(() => spreadsheet.ExportMeasurements(session.Session.Measurements, session.Session));
            Assert.Equal(new object[] { "Comment", "Dose [Gy]" }, Row(sheet, 5));
            Assert.Equal(new object[] { "note", 1.5m }, Row(sheet, 6));
        }
    }
}
