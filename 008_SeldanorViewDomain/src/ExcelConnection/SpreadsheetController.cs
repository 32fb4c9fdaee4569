/*
 * Connects to the running spreadsheet program and writes a session's measurements or a
 * measurement's waveforms into it. The workbook and worksheet are chosen by name and looked up
 * again on every access. Exports run as work items through ThreadHandler.DoWork. The ids of
 * exported measurements are remembered, so repeated exports only append new rows, and the header
 * is written only when nothing has been exported yet. ClearExportHistory resets that. Connect,
 * Refresh and the selection setters raise PropertyChanged so the window can rebind its lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ExcelHost;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;

namespace Seldanor.View.Domain.ExcelConnection
{
    /// <summary>
    /// Exports a session's measurements and waveforms to a worksheet of the running spreadsheet program.
    /// </summary>
    public interface ISpreadsheetController : INotifyPropertyChanged
    {
        event Action<int> ProgressChanged;
        event Action TaskCompleted;
        event Action<Exception, string> ErrorOccurred;

        bool Connected { get; }
        ReadOnlyCollection<string> Workbooks { get; }
        ReadOnlyCollection<string> Worksheets { get; }
        string SelectedWorkbook { get; set; }
        string SelectedWorksheet { get; set; }
        ExcelExportFormat ExportFormat { get; set; }
        UnitsExcelExport UnitsExcelExport { get; set; }
        /// <summary>The Custom format's columns; null until chosen.</summary>
        IEnumerable<string> ColumnsToExportKeys { get; set; }

        void Connect();
        void Disconnect();
        /// <summary>Reads the open workbooks and worksheets again.</summary>
        void Refresh(bool keepSelection);
        /// <summary>Forgets what was exported: the next export starts with a header and includes every measurement.</summary>
        void ClearExportHistory();
        /// <summary>Appends the measurements not yet exported to the selected worksheet, in the export format.</summary>
        void ExportMeasurements(IEnumerable<IMeasurement> measurements, Session.Session session);
        /// <summary>Writes the measurement's waveforms into a new worksheet.</summary>
        void ExportX2GraphToSpreadsheet(IMeasurement measurement);
    }

    public sealed class SpreadsheetController : ThreadHandler, ISpreadsheetController
    {
        /// <summary>
        /// Ids already written. An empty set means the next export starts with a header row.
        /// </summary>
        private readonly HashSet<string> exportedIds = new HashSet<string>();
        private ExcelApplication application;
        private string selectedWorkbook;
        private string selectedWorksheet;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Becomes false without Disconnect when the program reported as running is no longer the
        /// same object, for example after it was closed.
        /// </summary>
        public bool Connected => application != null && ExcelApplication.Running == application;
        public ExcelExportFormat ExportFormat { get; set; }
        public UnitsExcelExport UnitsExcelExport { get; set; } = UnitsExcelExport.Defaults;
        public IEnumerable<string> ColumnsToExportKeys { get; set; }

        /// <summary>
        /// Rebuilt on every read. It is empty while not connected.
        /// </summary>
        public ReadOnlyCollection<string> Workbooks =>
            (Connected ? application.Workbooks.Select(it => it.Name) : Enumerable.Empty<string>()).ToList().AsReadOnly();

        public ReadOnlyCollection<string> Worksheets =>
            (Workbook?.Worksheets.Select(it => it.Name) ?? Enumerable.Empty<string>()).ToList().AsReadOnly();

        public string SelectedWorkbook
        {
            get => selectedWorkbook;
            set
            {
                selectedWorkbook = value;
                // Choosing a workbook resets the worksheet to its first sheet. The sheet is null
                // if the workbook has no sheets or cannot be found.
                selectedWorksheet = Worksheets.FirstOrDefault();
                OnPropertyChanged(nameof(SelectedWorkbook));
                OnPropertyChanged(nameof(Worksheets));
                OnPropertyChanged(nameof(SelectedWorksheet));
            }
        }

        public string SelectedWorksheet
        {
            get => selectedWorksheet;
            set { selectedWorksheet = value; OnPropertyChanged(nameof(SelectedWorksheet)); }
        }

        /// <summary>
        /// Null when not connected or when no open workbook has the selected name.
        /// </summary>
        private Workbook Workbook => Connected ? application.Workbooks.FirstOrDefault(it => it.Name == selectedWorkbook) : null;

        private Worksheet Worksheet => Workbook?.Worksheets.FirstOrDefault(it => it.Name == selectedWorksheet);

        /// <summary>Connects to the running spreadsheet program, starting it if none runs.</summary>
        public void Connect()
        {
            application = ExcelApplication.GetOrStart();
            // Refresh(false) always selects the first open workbook and its first worksheet.
            Refresh(false);
            OnPropertyChanged(nameof(Connected));
        }

        public void Disconnect()
        {
            // Only the reference is dropped; nothing is called on the application.
            application = null;
            OnPropertyChanged(nameof(Connected));
        }

        public void Refresh(bool keepSelection)
        {
            // Without keepSelection, or when the selected workbook has closed, the first workbook
            // is selected, which resets the worksheet. Otherwise only a vanished worksheet is
            // replaced. Example: workbook A stays open but sheet S2 was deleted, so A's first
            // sheet is selected.
            if (!(keepSelection && Workbooks.Contains(selectedWorkbook)))
            {
                SelectedWorkbook = Workbooks.FirstOrDefault();
            }
            else if (!Worksheets.Contains(selectedWorksheet))
            {
                SelectedWorksheet = Worksheets.FirstOrDefault();
            }
            OnPropertyChanged(nameof(Workbooks));
            OnPropertyChanged(nameof(Worksheets));
        }

        public void ClearExportHistory()
        {
            exportedIds.Clear();
        }

        public void ExportMeasurements(IEnumerable<IMeasurement> measurements, Session.Session session)
        {
            // Already exported measurements are filtered out on the caller's thread. Example: the
            // first export of 3 measurements writes a header and 3 rows. A later export of 5 that
            // includes those 3 writes only 2 rows and no header.
            var toExport = measurements.Where(it => !exportedIds.Contains(it.Id)).ToList();
            DoWork(() =>
            {
                var worksheet = GetWorksheet();
                var rows = X2FormatRowLogic.GetRows(ExportFormat, UnitsExcelExport, ColumnsToExportKeys, toExport, session,
                    !exportedIds.Any());
                // The rows are appended below the worksheet's used rows, starting at column 1.
                WriteRows(worksheet, worksheet.UsedRows + 1, 1, rows);
                // Ids are recorded only after the rows are written. If the write throws, the
                // measurements are exported again next time.
                foreach (var measurement in toExport)
                {
                    exportedIds.Add(measurement.Id);
                }
            });
        }

        public void ExportX2GraphToSpreadsheet(IMeasurement measurement)
        {
            DoWork(() =>
            {
                // This check runs inside the work item, so its exception is raised there rather
                // than in the caller.
                if (measurement == null || !measurement.Waveforms.Any())
                {
                    throw new InvalidOperationException("The measurement has no waveform.");
                }
                // Called only for its checks. Once it returns, a worksheet, and therefore a
                // workbook, exists.
                GetWorksheet();
                var worksheet = Workbook.AddWorksheet($"Waveform {measurement.Number} {measurement.DetectorName}");
                var column = 1;
                foreach (var waveform in measurement.Waveforms)
                {
                    // Each waveform gets two columns, time and value, with a header in row 1.
                    // Example: 3 waveforms fill columns 1–2, 3–4 and 5–6. SampleCount sets the
                    // number of rows, so both sample arrays need at least that many entries.
                    var rows = new List<List<object>> { new List<object> { "Time [ms]", $"{waveform.Label} [{waveform.Unit}]" } };
                    rows.AddRange(Enumerable.Range(0, waveform.SampleCount)
                        .Select(i => new List<object> { waveform.XSamples[i], waveform.YSamples[i] }));
                    WriteRows(worksheet, 1, column, rows);
                    column += 2;
                }
                // A sheet was added, so the worksheet list has changed.
                OnPropertyChanged(nameof(Worksheets));
            });
        }

        private Worksheet GetWorksheet()
        {
            if (!Connected)
            {
                throw new InvalidOperationException("Not connected to the spreadsheet program.");
            }
            if (Worksheet == null)
            {
                // If the selected sheet has vanished, it is selected again while keeping the
                // workbook if that is still open.
                Refresh(true);
            }
            return Worksheet ?? throw new InvalidOperationException("No worksheet is open.");
        }

        /// <summary>
        /// Writes cell by cell. Each row's offsets are added to firstRow and firstColumn, and the
        /// rows may have different lengths.
        /// </summary>
        private static void WriteRows(Worksheet worksheet, int firstRow, int firstColumn, List<List<object>> rows)
        {
            for (var row = 0; row < rows.Count; row++)
            {
                for (var column = 0; column < rows[row].Count; column++)
                {
                    worksheet[firstRow + row, firstColumn + column] = rows[row][column];
                }
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
