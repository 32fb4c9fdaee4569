/*
 * Reads session files into a session controller and writes sessions as session files or CSV.
 * Import runs as a ThreadHandler work item that reports progress while measurements are inserted.
 * Exports run directly and return whether they succeeded. Both paths keep the failure in
 * LastException.
 */
using System;
using System.Linq;
using System.Xml;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;

namespace Seldanor.View.Domain.FileIO
{
    public sealed class SessionFileIO : ThreadHandler, IFileIO
    {
        public Exception LastException { get; private set; }

        public void ImportSession(string fileName, ISessionController sessionController)
        {
            DoWork(() =>
            {
                try
                {
                    var document = new XmlDocument();
                    document.Load(fileName);
                    int version;
                    // A missing or non-numeric version attribute is passed to the reader as -1.
                    if (!int.TryParse(document.DocumentElement?.GetAttribute("version"), out version))
                    {
                        version = -1;
                    }
                    var read = new Session.Session();
                    SessionReaders.ReadSessionVersion0Or1Or2(document, read, version);

                    // Layouts and icons are added before the measurements, and the columns are
                    // created from all measurements before any insert.
                    foreach (var panelLayout in read.PanelLayouts)
                    {
                        sessionController.AddPanelLayout(panelLayout);
                    }
                    foreach (var detector in read.DetectorIcons.Values)
                    {
                        sessionController.AddIcon(detector.Icon, detector.Key);
                    }
                    sessionController.CreateColumns(read.ReadMeasurements);
                    sessionController.BulkMode = true;
                    var count = 0;
                    foreach (var measurement in read.ReadMeasurements)
                    {
                        sessionController.InsertOneMeasurement(measurement);
                        // Progress is an integer percentage. Example: 3 measurements report 33, 66
                        // and 100. Count is at least 1 inside the loop, so there is no division by
                        // zero.
                        BackgroundWorker.ReportProgress(++count * 100 / read.ReadMeasurements.Count);
                    }
                    sessionController.BulkMode = false;
                    // Selects the last measurement, or null when the file has none.
                    sessionController.SelectAnotherMeasurement(read.ReadMeasurements.LastOrDefault());
                    sessionController.FileName = fileName;
                    sessionController.SessionDirty = false;
                }
                catch (Exception e)
                {
                    // BulkMode is switched off again so a failed import does not leave the
                    // controller in bulk mode. The exception is rethrown with its stack trace.
                    sessionController.BulkMode = false;
                    LastException = e;
                    throw;
                }
            });
        }

        public bool ExportSession(string fileName, ISessionController sessionController, int version)
        {
            return Export(() =>
            {
                SessionWriters.WriteSession(fileName, sessionController.Session, version);
                // The session is marked clean only after the file was written. The CSV export
                // never clears the flag.
                sessionController.SessionDirty = false;
            });
        }

        public bool ExportCsvSession(string fileName, ISessionController sessionController)
        {
            return Export(() => CsvWriter.WriteSession(fileName, sessionController.Session));
        }

        /// <summary>
        /// Every exception is caught, recorded and logged, so callers only see false.
        /// </summary>
        private bool Export(Action export)
        {
            try
            {
                export();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                RsVLogger.Log(e.Message, e);
                return false;
            }
        }
    }
}
