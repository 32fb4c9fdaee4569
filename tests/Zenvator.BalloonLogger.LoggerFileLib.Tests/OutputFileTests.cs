/*
 * Writes the fixture flight from TrackTests.Flight to each output format and reads the file back.
 * The formats are GPX 1.1, PLT track and WPT waypoint files, BFA text, and a multi-sheet workbook
 * read through NPOI. Checks cover point counts, key fields and metre-to-feet conversion. A track
 * read without points checks rejection and the missing declaration waypoint. Out places every file
 * under IgcFiles.Dir, so reruns overwrite same-named files.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CoordinateLib.CoordSystems;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib.Excel;
using Zenvator.BalloonLogger.LoggerFileLib.GPX;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;
using Zenvator.BalloonLogger.LoggerFileLib.Ozi;
using Zenvator.BalloonLogger.LoggerFileLib.Text;

namespace Zenvator.BalloonLogger.LoggerFileLib.Tests
{
    public class OutputFileTests
    {
        static string Out(string name)
        {
            return Path.Combine(IgcFiles.Dir, name);
        }

        [Fact]
        public void SavesGpx11()
        {
            IgcTrack t = TrackTests.Flight();
            new GpxFile(t).Save(Out("flight.gpx"));
            XDocument doc = XDocument.Load(Out("flight.gpx"));
            XNamespace ns = "http://www.topografix.com/GPX/1/1";
            Assert.Equal("1.1", doc.Root.Attribute("version").Value);
            // One trkpt per fixture point, 430 in all.
            Assert.Equal(430, doc.Descendants(ns + "trkpt").Count());
            XElement wpt = doc.Root.Element(ns + "wpt");
            Assert.Equal("Mark 1", wpt.Element(ns + "name").Value);
            Assert.Equal("2024-05-07T09:02:30Z", wpt.Element(ns + "time").Value);
            Assert.Equal("220", wpt.Element(ns + "ele").Value); // QNE metres, whatever the unit
        }

        [Fact]
        public void SavesOziTrack()
        {
            IgcTrack t = TrackTests.Flight();
            new TrackPltFileCreator(t).CreateAndSave(Out("flight.plt"));
            string[] lines = File.ReadAllLines(Out("flight.plt"));
            // Six header lines, with the point count on the sixth, then one line per point: 6 +
            // 430 = 436.
            Assert.Equal("Altitude is in Feet", lines[2]);
            Assert.Equal("430", lines[5]);
            Assert.Equal(436, lines.Length);
            string[] first = lines[6].Split(',');
            // 100 m is 328.08 ft, written as 328; the third field is 1 on the first point and 0 on
            // the next.
            Assert.Equal(new[] { "47.2", "8.5", "1", "328" }, first.Take(4)); // 100 m in feet
            Assert.Equal("0", lines[7].Split(',')[2]);

            // A track with no points is rejected in the constructor.
            Assert.Throws<ArgumentException>(() => new TrackPltFileCreator(new IgcTrack(IgcFiles.Write("np.igc"), TrackTests.Settings(), false)));
        }

        [Fact]
        public void OziTrackPointMovesOnlyTheExactOrigin()
        {
            using (var w = new StreamWriter(Out("tp.txt")))
            {
                new TrackPoint(0, 8.5, 0, DateTime.Now, false).AddToFile(w, 1);
                new TrackPoint(0, 0, 0, DateTime.Now, false).AddToFile(w, 2);
            }
            string[] lines = File.ReadAllLines(Out("tp.txt"));
            // Only a point at exactly 0,0 is moved: a first coordinate of 0 beside 8.5 stays 0,
            // while 0,0 becomes 1E-09,0.
            Assert.StartsWith("0,8.5,", lines[0]);
            Assert.StartsWith("1E-09,0,", lines[1]);
        }

        [Fact]
        public void SavesAndLoadsOziWaypoints()
        {
            IgcTrack t = TrackTests.Flight();
            new EventMarkWptFileCreator(t).CreateAndSave(Out("flight.wpt"));
            var wpt = new WptFile();
            wpt.Load(Out("flight.wpt"), t.AnalyzeSettings);
            Assert.Equal(new[] { "Mark 1", "DeclPos 1", "Takeoff 1", "Landing 1" }, wpt.Waypoints.Select(w => w.Name));
            // 220 m is 721.78 ft, read back as 722.
            Assert.Equal(722, wpt.Waypoints[0].AltitudeFeet); // 220 m
            // The latitude survives the round trip to 9 decimal places.
            Assert.Equal(t.Marks[0].Position.Latitude, wpt.Waypoints[0].Latitude, 9);
            Assert.Equal("8.5", wpt.Waypoints[0].Coord2); // converted to the settings' lat/long

            // Without points the declaration has no position and gives no waypoint.
            WptFile np = new EventMarkWptFileCreator(new IgcTrack(IgcFiles.Write("np.igc"), TrackTests.Settings(), false)).Create();
            Assert.Equal(new[] { "Mark 1" }, np.Waypoints.Select(w => w.Name));

            // This appended line has twelve fields, not the count the loader expects, so loading
            // the whole file fails.
            File.AppendAllText(Out("flight.wpt"), "5,Short,47.1,8.5,45419.5,0,1,3,0,255,,0\r\n");
            Exception e = Assert.Throws<Exception>(() => new WptFile().Load(Out("flight.wpt"), t.AnalyzeSettings));
            Assert.Contains("invalid number of elements", e.Message);
        }

        [Fact]
        public void SavesBfaTextInUtmOnly()
        {
            IgcTrack t = TrackTests.Flight();
            // With the fixture's lat/long settings Save throws; it succeeds only after switching
            // to UTM WGS84 and re-running UpdateAnalyze.
            Assert.Throws<Exception>(() => new BFATextFile(t).Save(Out("latlong.txt")));

            AnalyzeSettings s = TrackTests.Settings();
            s.CoordSystem = CoordSystem.CreateUtmWGS84();
            t.UpdateAnalyze(s);
            new BFATextFile(t).Save(Out("flight.bfa.txt"));
            string[] lines = File.ReadAllLines(Out("flight.bfa.txt"));
            Assert.Equal("Datum,WGS 84", lines[0]);
            // One datum line plus one TP line per point: 1 + 430 = 431.
            Assert.Equal(431, lines.Length);
            string[] f = lines[1].Split(',');
            // Zone 32T with easting and northing, date as month/day/year, time to milliseconds,
            // then 1, the altitude 100 and 1; field 8 is 0 on the second point.
            Assert.Equal(new[] { "TP", "UTM", "32T", "462129", "5227511", "05/07/2024", "09:00:00.000", "1", "100", "1" }, f.Take(10));
            Assert.Equal("0", lines[2].Split(',')[7]);
        }

        [Fact]
        public void SavesExcelListOfSeveralTracks()
        {
            AnalyzeSettings s = TrackTests.Settings();
            // Tracks are added one by one and saved as one workbook with Status, Declarations,
            // Marks and Events sheets.
            var list = new ExcelListFile(s);
            list.AddTrack(new IgcTrack(IgcFiles.Write("one.igc"), s, true));
            // The second file is written with "AXXXDEF", which shows up as DEF in the Marks sheet.
            list.AddTrack(new IgcTrack(IgcFiles.Write("two.igc", "AXXXDEF"), s, true));
            list.Save(Out("list.xlsx"));

            using (var fs = File.OpenRead(Out("list.xlsx")))
            {
                IWorkbook wb = new XSSFWorkbook(fs);
                Assert.Equal(new[] { "Status", "Declarations", "Marks", "Events" }, Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
                ISheet status = wb.GetSheet("Status");
                Assert.True(wb.GetFontAt(status.GetRow(0).GetCell(0).CellStyle.FontIndex).IsBold);
                Assert.Equal("one.igc", status.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal(42, status.GetRow(1).GetCell(1).NumericCellValue);
                Assert.Equal("two.igc", status.GetRow(4).GetCell(0).StringCellValue);
                // The second track is unsigned, and its status rows say so.
                Assert.Equal("No signature found!", status.GetRow(6).GetCell(3).StringCellValue);

                ISheet marks = wb.GetSheet("Marks");
                Assert.Equal("DEF", marks.GetRow(2).GetCell(1).StringCellValue);
                Assert.Equal(new DateTime(2024, 5, 7, 9, 2, 30), marks.GetRow(1).GetCell(3).DateCellValue);
                Assert.Equal(220, marks.GetRow(1).GetCell(8).NumericCellValue);
                // Mark altitudes are numeric cells in metres with a one-decimal format.
                Assert.Equal("0.0", marks.GetRow(1).GetCell(8).CellStyle.GetDataFormatString());

                ISheet events = wb.GetSheet("Events");
                Assert.Equal("Landing", events.GetRow(4).GetCell(2).StringCellValue);
                Assert.False(events.GetRow(4).GetCell(3).BooleanCellValue);
                Assert.Equal("1234/5678", wb.GetSheet("Declarations").GetRow(1).GetCell(4).StringCellValue);
            }
        }
    }
}
