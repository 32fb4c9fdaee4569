/*
 * Tests the logger side of the library. This covers NMEA parsing of the logger's sentences read
 * from sentences.nmea, error dumps of a sector, naming and saving downloaded tracks, writing the
 * logger config file, and drawing analysis messages in a list box. Parse feeds text to NMEAParser
 * one character at a time and collects each sentence raised through NewNMEASentence. A handler
 * that sets ClosePort turns into a true return from Parse. Every file is written under
 * IgcFiles.Dir.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BalloonLoggerManagement.model;
using CoordinateLib.CoordSystems;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib.NMEA;

namespace Zenvator.BalloonLogger.LoggerFileLib.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// The bytes that the stand-in logger (stubs/BalloonLogger) sends on the serial port.
        /// </summary>
        static List<NMEASentence> Parse(NMEAParser parser, string text)
        {
            var list = new List<NMEASentence>();
            parser.NewNMEASentence += (s, e) => list.Add(e.Sentence);
            // Characters go in one at a time, as from a port, and sentences are collected in the
            // order the event raises them.
            foreach (char c in text) parser.Parse(c);
            return list;
        }

        [Fact]
        public void ParsesTheLoggerSentences()
        {
            string bytes = File.ReadAllText("sentences.nmea");
            // A GPGGA sentence and an unfinished PNLL100 fragment come before the file's text, yet
            // only six sentences come out and s[0] is the file's own PNLL100; neither prefix
            // yields a listed sentence.
            List<NMEASentence> s = Parse(new NMEAParser(), "$GPGGA,1,2*00\r\n$PNLL100,XYZ" + bytes);
            Assert.Equal(6, s.Count);

            var p100 = (NMEASentencePNLL100)s[0];
            Assert.Equal("ABC", p100.serialNumber);
            Assert.Equal(42, p100.pilotNumber);
            Assert.Equal(1, p100.loggingInterval);
            var p103 = (NMEASentencePNLL103)s[1];
            Assert.Equal(new DateTime(2024, 5, 7, 9, 0, 0), p103.UTCStartTime);
            Assert.Equal(new DateTime(2024, 5, 7, 9, 7, 10), p103.UTCEndTime);
            Assert.Equal(430, p103.points);
            Assert.True(p103.isLastMessage);
            Assert.Equal("LXXX,made up", ((NMEASentencePNLL104)s[2]).data);
            var p150 = (NMEASentencePNLL150)s[3];
            Assert.Equal("DOWNLOAD", p150.command);
            Assert.True(p150.ok);
            Assert.Equal(new byte[] { 1, 2, 0x0A, 0xFF, 0xFF, 0xFF, 0, 0 }, ((NMEASentencePNLL190)s[4]).dump);
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C, 0x0D }, ((NMEASentencePNLL191)s[5]).dump);

            // A handler that asks to close the port makes Parse return true at the sentence's end.
            var parser = new NMEAParser();
            parser.NewNMEASentence += (o, e) => e.ClosePort = e.Sentence is NMEASentencePNLL150;
            // Every character's return value is kept, so the test can find which character made
            // Parse return true.
            bool[] closed = bytes.Select(c => parser.Parse(c)).ToArray();
            Assert.Equal(1, closed.Count(x => x));
            // IndexOf finds the '*' of "*0F\r", so plus 3 is the '\r'; Parse returns true exactly
            // there, on the carriage return after that checksum, and nowhere else.
            Assert.Equal(bytes.IndexOf("*0F\r") + 3, Array.IndexOf(closed, true));
        }

        [Fact]
        public void SavesTheErrorDumpOfASector()
        {
            var p190 = (NMEASentencePNLL190)Parse(new NMEAParser(), File.ReadAllText("sentences.nmea"))[4];
            var dump = new ErrorDump(p190.dump);
            Assert.False(dump.isEmpty);
            // A dump that begins with FF FF holds no entries.
            Assert.True(new ErrorDump(new byte[] { 0xFF, 0xFF, 1, 2 }).isEmpty);

            // A folder of its own: the file is named by the day, which may change meanwhile.
            string dir = Directory.CreateDirectory(Path.Combine(IgcFiles.Dir, Guid.NewGuid().ToString())).FullName;
            // An entry is four bytes, written as two lower-case hex words joined by "; ": 01 02 0A
            // FF gives the one line, and the next entry, FF FF FF 00, begins with the end marker.
            dump.SaveDump(dir, "ABC");
            string file = Assert.Single(Directory.GetFiles(dir));
            Assert.StartsWith("Logger[ABC]ErrorLog[", Path.GetFileName(file));
            Assert.Equal(new[] { "0102; 0aff" }, File.ReadAllLines(file)); // stops at FF FF

            // Without the end marker, a trailing part shorter than an entry ends the dump.
            dir = Directory.CreateDirectory(Path.Combine(IgcFiles.Dir, Guid.NewGuid().ToString())).FullName;
            // Bytes 1 to 6 give one entry, 01 02 03 04, and leave 05 06, too short for a second.
            new ErrorDump(new byte[] { 1, 2, 3, 4, 5, 6 }).SaveDump(dir, "ABC");
            Assert.Equal(new[] { "0102; 0304" }, File.ReadAllLines(Assert.Single(Directory.GetFiles(dir))));
        }

        [Fact]
        public void VerifiesAndSavesADownloadedTrack()
        {
            string data = File.ReadAllText(IgcFiles.Write("dl.igc"));
            // The number picks the track letter: 0 gives A, 2 gives C and FormatNumber(26) gives
            // AA.
            var track = new DownloadedTrack(0, "ABC", data);
            Assert.False(track.Verify()); // unsigned
            // The pilot number is written as three digits; when the data says "HFPIDnone", XXX is
            // used instead.
            Assert.Equal("Logger[ABC]Pilot[042]DownloadedTrack[A].igc", track.GetFileName());
            Assert.Equal("AA", DownloadedTrack.FormatNumber(26));
            track.Save(IgcFiles.Dir);
            // Save writes the downloaded text unchanged under GetFileName in the given folder.
            Assert.Equal(data, File.ReadAllText(Path.Combine(IgcFiles.Dir, track.GetFileName())));
            Assert.Equal("Logger[S01]Pilot[XXX]DownloadedTrack[C].igc", new DownloadedTrack(2, "S01", "AXFYS01\r\nHFPIDnone\r\n").GetFileName());
        }

        [Fact]
        public void SavesTheLoggerConfigFile()
        {
            // The hardware lists are indexed to fixed entries; the expected lines below record the
            // codes those entries write, e.g. qnhunit=2 and decldigits=9 for entry 1 of their
            // lists.
            var cfg = new ConfigFile
            {
                PilotId = 42,
                UtcShift = 2,
                AltitudeMode = AltitudeMode.GetHwList()[0],
                CoordSystem = new CoordSystem { GridSys = CoordinateLib.Enums.GridSys.UTM, GridSysParamLine = "0.9996,9,0,500000,0", DatumParamLine = "0,0,0,0,0,WGS84" },
                QNHUnit = QNHUnit.GetHwList()[1],
                DeclFormat = DeclarationFormat.GetHwList()[1],
                SpeedUnit = SpeedUnit.GetHwList()[1],
                VarioUnit = VarioUnit.GetHwList()[1],
            };
            string file = Path.Combine(IgcFiles.Dir, "logger.cfg");
            cfg.Save(file);
            string[] lines = File.ReadAllLines(file);
            // The first line is a generation stamp, so only its prefix is checked and the settings
            // lines are compared after skipping it.
            Assert.StartsWith("# generated: ", lines[0]);
            Assert.Equal(new[] { "pilotid=42", "utcshift=2", "showgpsalt=0", "altunit=1", "gridsystem=1",
                "gridsysparam=0.9996,9,0,500000,0", "mapdatum=0,0,0,0,0,WGS84", "qnhunit=2", "decldigits=9",
                "speedunit=1", "variounit=1" }, lines.Skip(1));
        }

        [Fact]
        public void ListBoxDrawsMessagesInTheirColours()
        {
            // The fixture flight's messages include ones drawn in red and in orange.
            AnalyzeMessageList msgs = TrackTests.Flight().GetMessages();
            using (var form = new Form { Width = 400, Height = 200 })
            {
                var box = new AnalyzeMessageListBox { Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 14) };
                form.Controls.Add(box);
                box.Items.AddRange(msgs.ToArray());
                form.Show();
                // DoEvents lets the shown form handle its layout and paint messages before the box
                // is captured.
                Application.DoEvents();
                using (var bmp = new Bitmap(box.Width, box.Height))
                {
                    box.DrawToBitmap(bmp, new Rectangle(0, 0, box.Width, box.Height));
                    // Every pixel's ARGB goes into the set; the test needs only that pure red and
                    // pure orange each appear somewhere.
                    var colours = new HashSet<int>();
                    for (int x = 0; x < bmp.Width; x++)
                        for (int y = 0; y < bmp.Height; y++)
                            colours.Add(bmp.GetPixel(x, y).ToArgb());
                    Assert.Contains(Color.Red.ToArgb(), colours);
                    Assert.Contains(Color.Orange.ToArgb(), colours);
                }
                box.SelectedIndex = 1;
                Assert.Equal(-1, box.SelectedIndex); // messages cannot be selected
            }
        }
    }
}
