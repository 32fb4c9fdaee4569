/*
 * Builds an XLSX workbook that summarises analysed tracks. The constructor creates the Status,
 * Declarations and Marks sheets, plus an Events sheet when flight-event detection is both
 * configured and enabled, and gives each sheet a bold header row. Each AddTrack call appends one
 * track's rows below the rows written by earlier calls, keeping one next-row counter per sheet.
 * Positions are converted with the coordinate system and altitude mode from the shared
 * AnalyzeSettings. Save must come after the last AddTrack, because it sizes the columns to the
 * data already written and then writes the workbook.
 */
using System;

using GemBox.Spreadsheet;

using Microsoft.Win32;
using CoordinateLib;
using System.Globalization;
using System.Drawing;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib.Excel
{
    /// <summary>
    /// Class that collects track logs data and creates an Excel list file.
    /// </summary>
    public class ExcelListFile
    {
        /// <summary>
        /// The workbook that owns every sheet below; it exists only in memory until Save writes it.
        /// </summary>
        private ExcelFile file;

        private ExcelWorksheet sheetDeclarations;
        /// <summary>
        /// Next free row on the Declarations sheet. Row 0 holds the header, so counting starts at 1
        /// and rises once per declaration.
        /// </summary>
        private int iDeclarations;

        private ExcelWorksheet sheetMarks;

        private ExcelWorksheet sheetStatus;
        private ExcelWorksheet sheetEvents;

        /// <summary>
        /// Next free rows on the Status, Marks and Events sheets. They work like iDeclarations and
        /// carry on across AddTrack calls, so tracks stack one below another.
        /// </summary>
        private int iStatus;
        private int iMarks;
        private int iEvents;

        /// <summary>
        /// Supplies the coordinate system, altitude mode, QNH, UTC offset and instrument errors
        /// used for every row, and decides in the constructor whether an Events sheet exists.
        /// </summary>
        private AnalyzeSettings analyzeSettings;

        /// <summary>
        /// Create a new object.
        /// </summary>
        /// <param name="analyzeSettings">The user settings.</param>
        public ExcelListFile(AnalyzeSettings analyzeSettings)
        {
            this.analyzeSettings = analyzeSettings;

            // GemBox reads the license setting when it creates workbooks, so it is set before the
            // ExcelFile is constructed.
            SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");

            file = new ExcelFile();

            // Status sheet
            sheetStatus = file.Worksheets.Add("Status");
            sheetStatus.Cells[0, 0].Value = "File";
            sheetStatus.Cells[0, 1].Value = "Pilot";
            sheetStatus.Cells[0, 2].Value = "Logger";
            sheetStatus.Cells[0, 3].Value = "Message";
            // Data rows start just below the header row.
            iStatus = 1;
            // Bold font in header
            for (int i = 0; i < 4; i++)
            {
                sheetStatus.Cells[0, i].Style.Font.Weight = GemBox.Spreadsheet.ExcelFont.BoldWeight;
            }
            
            // Declarations sheet
            sheetDeclarations = file.Worksheets.Add("Declarations");
            sheetDeclarations.Cells[0, 0].Value = "Pilot";
            sheetDeclarations.Cells[0, 1].Value = "Logger";
            sheetDeclarations.Cells[0, 2].Value = "Declaration No";
            sheetDeclarations.Cells[0, 3].Value = "Local Time";
            sheetDeclarations.Cells[0, 4].Value = "Goal";
            sheetDeclarations.Cells[0, 5].Value = "Altitude";
            sheetDeclarations.Cells[0, 6].Value = "PID";
            // The two coordinate headers come from the same coordinate system that AddTrack hands
            // to the Converter, so the header text matches the two strings that ConvertCoordinate
            // produces.
            sheetDeclarations.Cells[0, 7].Value = "DeclPos " + analyzeSettings.CoordSystem.Line1Header;
            sheetDeclarations.Cells[0, 8].Value = "DeclPos " + analyzeSettings.CoordSystem.Line2Header;
            // The altitude header shows the source and unit of the configured altitude mode, so
            // the column states how its values were derived.
            sheetDeclarations.Cells[0, 9].Value = "DeclPos Altitude [" + analyzeSettings.AltitudeMode.SourceShortName + ", " + analyzeSettings.AltitudeMode.UnitText + "]";
            iDeclarations = 1;
            // Bold font in header
            for (int i = 0; i < 10; i++)
            {
                sheetDeclarations.Cells[0, i].Style.Font.Weight = GemBox.Spreadsheet.ExcelFont.BoldWeight;
            }

            // Marks sheet
            sheetMarks = file.Worksheets.Add("Marks");
            sheetMarks.Cells[0, 0].Value = "Pilot";
            sheetMarks.Cells[0, 1].Value = "Logger";
            sheetMarks.Cells[0, 2].Value = "Marker No";
            sheetMarks.Cells[0, 3].Value = "Local Time";
            sheetMarks.Cells[0, 4].Value = "Latitude";
            sheetMarks.Cells[0, 5].Value = "Longitude";
            sheetMarks.Cells[0, 6].Value = analyzeSettings.CoordSystem.Line1Header;
            sheetMarks.Cells[0, 7].Value = analyzeSettings.CoordSystem.Line2Header;
            sheetMarks.Cells[0, 8].Value = "Altitude [" + analyzeSettings.AltitudeMode.SourceShortName + ", " + analyzeSettings.AltitudeMode.UnitText + "]";
            sheetMarks.Cells[0, 9].Value = "PID";
            iMarks = 1;
            // Bold font in header
            for (int i = 0; i < 10; i++)
            {
                sheetMarks.Cells[0, i].Style.Font.Weight = GemBox.Spreadsheet.ExcelFont.BoldWeight;
            }

            // Events sheet
            if (analyzeSettings.FlightDetectConfig != null && analyzeSettings.DetectFlightEvents)
            {
                // This sheet exists only when a detector configuration is present and detection is
                // switched on. In every other case sheetEvents stays null, and both AddTrack and
                // Save check for that.
                sheetEvents = file.Worksheets.Add("Events");
                sheetEvents.Cells[0, 0].Value = "Pilot";
                sheetEvents.Cells[0, 1].Value = "Logger";
                sheetEvents.Cells[0, 2].Value = "Event";
                sheetEvents.Cells[0, 3].Value = "Possible False Event";
                sheetEvents.Cells[0, 4].Value = "Local Time";
                sheetEvents.Cells[0, 5].Value = "Latitude";
                sheetEvents.Cells[0, 6].Value = "Longitude";
                sheetEvents.Cells[0, 7].Value = analyzeSettings.CoordSystem.Line1Header;
                sheetEvents.Cells[0, 8].Value = analyzeSettings.CoordSystem.Line2Header;
                sheetEvents.Cells[0, 9].Value = "Altitude [" + analyzeSettings.AltitudeMode.SourceShortName + ", " + analyzeSettings.AltitudeMode.UnitText + "]";
                sheetEvents.Cells[0, 10].Value = "Remark";
                iEvents = 1;
                // The Events sheet has 11 header columns, one more than Declarations and Marks.
                // Save auto-fits the same 11 columns.
                for (int i = 0; i < 11; i++)
                {
                    sheetEvents.Cells[0, i].Style.Font.Weight = GemBox.Spreadsheet.ExcelFont.BoldWeight;
                }
            }
        }

        /// <summary>
        /// Add a track to the file.
        /// </summary>
        /// <param name="track">The track to add.</param>
        public void AddTrack(Track track)
        {
            // A new Converter is made for each track from the shared coordinate system. Every
            // position on all three data sheets goes through it.
            Converter conv = new Converter(analyzeSettings.CoordSystem);

            // Status
            sheetStatus.Cells[iStatus, 0].Value = Path.GetFileName(track.Filename);
            sheetStatus.Cells[iStatus, 1].Value = track.PilotID;
            sheetStatus.Cells[iStatus, 2].Value = track.LoggerID;
            // The file name, pilot and logger are written only on the track's first status row.
            // With three messages the track fills rows r, r+1 and r+2, and the identity columns
            // appear only on row r.
            AnalyzeMessageList messages = track.GetMessages();
            if (messages.Count > 0)
            {
                foreach (AnalyzeMessageItem message in messages)
                {
                    // Each message gets its own row. The font colour comes from the message, and
                    // error messages are also shown in bold.
                    sheetStatus.Cells[iStatus, 3].Value = message.ToString();
                    sheetStatus.Cells[iStatus, 3].Style.Font.Color = message.Color;
                    if (message.MessageType == AnalyzeMessageType.Error)
                    {
                        sheetStatus.Cells[iStatus, 3].Style.Font.Weight = GemBox.Spreadsheet.ExcelFont.BoldWeight;
                    }
                    iStatus++;
                }
            }
            else
            {
                // A track with no messages still takes one status row, with its identity filled in
                // and an empty Message column.
                iStatus++;
            }

            // Declarations
            foreach (EventDeclaration declaration in track.Declarations)
            {
                sheetDeclarations.Cells[iDeclarations, 0].Value = track.PilotID;
                sheetDeclarations.Cells[iDeclarations, 1].Value = track.LoggerID;
                sheetDeclarations.Cells[iDeclarations, 2].Value = declaration.GoalNo;
                // The value is the declaration time shifted by the configured UTC offset. The cell
                // format joins the current culture's short date and long time patterns, so the
                // display follows the machine's locale.
                sheetDeclarations.Cells[iDeclarations, 3].Value = declaration.GetLocalTime(analyzeSettings.UTCOffset);
                sheetDeclarations.Cells[iDeclarations, 3].Style.NumberFormat = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
                sheetDeclarations.Cells[iDeclarations, 4].Value = declaration.DeclaredGoal;
                sheetDeclarations.Cells[iDeclarations, 5].Value = declaration.DeclaredAltitude;
                // A PID of 0 leaves the PID cell empty instead of showing zero.
                if (declaration.PID != 0)
                {
                    sheetDeclarations.Cells[iDeclarations, 6].Value = declaration.PID;
                }
                // Declarations without a position leave columns 7 to 9 empty. The altitude is
                // computed with the logger's own instrument error and the logger type, then shown
                // with one decimal.
                if (declaration.DeclPosition != null)
                {
                    string line1, line2;
                    declaration.DeclPosition.ConvertCoordinate(conv, out line1, out line2);
                    sheetDeclarations.Cells[iDeclarations, 7].Value = line1;
                    sheetDeclarations.Cells[iDeclarations, 8].Value = line2;
                    sheetDeclarations.Cells[iDeclarations, 9].Value = declaration.DeclPosition.GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(track.LoggerID), track.LoggerType);
                    sheetDeclarations.Cells[iDeclarations, 9].Style.NumberFormat = "0.0";
                }
                iDeclarations++;
            }

            // Marks
            foreach (EventMark mark in track.Marks)
            {
                sheetMarks.Cells[iMarks, 0].Value = track.PilotID;
                sheetMarks.Cells[iMarks, 1].Value = track.LoggerID;
                sheetMarks.Cells[iMarks, 2].Value = mark.MarkerNo;
                // The local time uses the same offset and culture-based format as on the
                // Declarations sheet.
                sheetMarks.Cells[iMarks, 3].Value = mark.Position.GetLocalTime(analyzeSettings.UTCOffset);
                sheetMarks.Cells[iMarks, 3].Style.NumberFormat = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
                // Latitude and longitude are stored as numbers and displayed with five decimals.
                // The converted coordinate strings from the Converter follow in the next two
                // columns.
                sheetMarks.Cells[iMarks, 4].Value = mark.Position.Latitude;
                sheetMarks.Cells[iMarks, 4].Style.NumberFormat = "0.00000";
                sheetMarks.Cells[iMarks, 5].Value = mark.Position.Longitude;
                sheetMarks.Cells[iMarks, 5].Style.NumberFormat = "0.00000";
                string line1, line2;
                mark.Position.ConvertCoordinate(conv, out line1, out line2);
                sheetMarks.Cells[iMarks, 6].Value = line1;
                sheetMarks.Cells[iMarks, 7].Value = line2;
                // The altitude uses the same mode, QNH, per-logger instrument error and logger
                // type as the declaration altitude, and is displayed with one decimal.
                sheetMarks.Cells[iMarks, 8].Value = mark.Position.GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(track.LoggerID), track.LoggerType);
                sheetMarks.Cells[iMarks, 8].Style.NumberFormat = "0.0";
                sheetMarks.Cells[iMarks, 9].Value = mark.PID;
                iMarks++;
            }

            // Events
            if (track.FlightEvents != null && sheetEvents != null)
            {
                // Events are written only when the track has a FlightEvents list and the Events
                // sheet was created in the constructor. Otherwise iEvents never moves.
                foreach (FlightDetector.FlightEvent evt in track.FlightEvents)
                {
                    sheetEvents.Cells[iEvents, 0].Value = track.PilotID;
                    sheetEvents.Cells[iEvents, 1].Value = track.LoggerID;
                    sheetEvents.Cells[iEvents, 2].Value = evt.EventCodeString;
                    // The flag for a possibly false event is written as is, next to the event
                    // code.
                    sheetEvents.Cells[iEvents, 3].Value = evt.PossibleFalseEvent;
                    string line1, line2;
                    evt.Position.ConvertCoordinate(conv, out line1, out line2);
                    sheetEvents.Cells[iEvents, 4].Value = evt.Position.GetLocalTime(analyzeSettings.UTCOffset);
                    sheetEvents.Cells[iEvents, 4].Style.NumberFormat = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
                    sheetEvents.Cells[iEvents, 5].Value = evt.Position.Latitude;
                    sheetEvents.Cells[iEvents, 5].Style.NumberFormat = "0.00000";
                    sheetEvents.Cells[iEvents, 6].Value = evt.Position.Longitude;
                    sheetEvents.Cells[iEvents, 6].Style.NumberFormat = "0.00000";
                    sheetEvents.Cells[iEvents, 7].Value = line1;
                    sheetEvents.Cells[iEvents, 8].Value = line2;
                    // Event rows use the same time, coordinate and altitude conversions as mark
                    // rows, shifted one column right to make room for the flag.
                    sheetEvents.Cells[iEvents, 9].Value = evt.Position.GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(track.LoggerID), track.LoggerType);
                    sheetEvents.Cells[iEvents, 9].Style.NumberFormat = "0.0";
                    sheetEvents.Cells[iEvents, 10].Value = evt.Remark;
                    iEvents++;
                }
            }
        } // AddTrack

        /// <summary>
        /// Save the Excel file to disk.
        /// </summary>
        /// <param name="filename">Path to save.</param>
        public void Save(string filename)
        {
            // Auto fit all sheets
            for (int i = 0; i < 10; i++)
            {
                // AutoFit sizes each column to the content already in it, so tracks added after
                // Save would not be reflected. The loop counts match each sheet's header width:
                // 10, 4, 10, and 11 for Events.
                sheetDeclarations.Columns[i].AutoFit();
            }
            for (int i = 0; i < 4; i++)
            {
                sheetStatus.Columns[i].AutoFit();
            }
            for (int i = 0; i < 10; i++)
            {
                sheetMarks.Columns[i].AutoFit();
            }
            // The Events sheet is skipped when the constructor did not create it.
            if (sheetEvents != null)
            {
                for (int i = 0; i < 11; i++)
                {
                    sheetEvents.Columns[i].AutoFit();
                }
            }

            // Save file
            file.SaveXlsx(filename);
        } // Save

    } // ExcelListFile
}
