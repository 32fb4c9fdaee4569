/*
 * Exercises IGC track loading end to end: Settings and Flight build a track from a fixture written
 * by IgcFiles.Write, and each test reads it back and checks points, marks, declarations, signature
 * state, messages, altitude and ground speed. Settings always gives a zero UTC offset and a fresh
 * flight-detect config, so results depend only on the file and on what a test changes afterwards.
 * Changed settings reach a track either through the constructor or through UpdateAnalyze on a
 * track that is already loaded. CalculateGroundSpeed is called before GroundSpeedAvailable and
 * GroundSpeed_kmh are checked.
 */
using System;
using System.IO;
using System.Linq;
using CoordinateLib.CoordSystems;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;
using Verifier = Zenvator.BalloonLogger.SignatureLib.Verifier;

namespace Zenvator.BalloonLogger.LoggerFileLib.Tests
{
    public class TrackTests
    {
        /// <summary>
        /// Leaving mode null keeps the AltitudeMode the settings object starts with, which the
        /// altitude test shows to be QNE in metres.
        /// </summary>
        public static AnalyzeSettings Settings(AltitudeMode mode = null)
        {
            var s = new AnalyzeSettings();
            s.UTCOffset = 0;
            s.FlightDetectConfig = new FlightDetectConfig();
            s.DetectFlightEvents = true;
            if (mode != null) s.AltitudeMode = mode;
            return s;
        }

        /// <summary>
        /// A null s falls back to Settings(), so tests that need an instrument error table or
        /// another QNH pass their own settings object.
        /// </summary>
        public static IgcTrack Flight(AnalyzeSettings s = null)
        {
            return new IgcTrack(IgcFiles.Write("flight.igc"), s ?? Settings(), true);
        }

        [Fact]
        public void ReadsIgcTrack()
        {
            IgcTrack t = Flight();
            Assert.Equal(430, t.Points.Count);
            Assert.Equal(42, t.PilotID);
            Assert.Equal("ABC", t.LoggerID);
            Assert.Equal(1013, t.PilotQNH);
            Assert.Equal(2.5m, t.InstrumentError);
            Assert.Equal(Track.LoggerTypeEnum.BalloonCompetitionLogger, t.LoggerType);
            Assert.Equal(Verifier.SignatureState.None, t.SignatureState);
            Assert.Equal(47.2, t.Points[0].Latitude, 6);
            Assert.Equal(8.5, t.Points[0].Longitude, 6);
            // Fixes with vario data are PositionVario objects, so the cast reaches
            // VarioMeterSecond; a plain Position at this index would throw InvalidCastException.
            Assert.Equal(2.0, ((PositionVario)t.Points[50]).VarioMeterSecond);

            EventMark m = Assert.Single(t.Marks);
            Assert.Equal(1, m.MarkerNo);
            Assert.Equal(151, m.PID);
            Assert.Equal(new DateTime(2024, 5, 7, 9, 2, 30), m.UTCTime);

            EventDeclaration d = Assert.Single(t.Declarations);
            Assert.Equal("1234/5678", d.DeclaredGoal);
            Assert.Equal("1000ft", d.DeclaredAltitude);
            // Assert.Same requires the declaration to hold the very Position object stored at
            // index 160, not an equal copy.
            Assert.Same(t.Points[160], d.DeclPosition);

            // Reading another file on the same instance starts afresh.
            t.Read(IgcFiles.Write("hop.igc", cruise: 10), true);
            // The new file replaces all 430 points and the single mark and declaration rather than
            // adding to them, and the header keeps one HFDTE date line instead of gaining a
            // second.
            Assert.Equal(240, t.Points.Count);
            Assert.Equal(151, Assert.Single(t.Marks).PID);
            Assert.Single(t.Declarations);
            Assert.Single(t.Header.Split('\n'), l => l.StartsWith("HFDTE"));
        }

        [Fact]
        public void SignatureStateFollowsTheFileAndLoggerType()
        {
            // 256 'A' characters are valid hex of signature length, so verification runs and
            // fails, giving Invalid rather than None.
            string tampered = IgcFiles.Write("tampered.igc", signature: new string('A', 256));
            Assert.Equal(Verifier.SignatureState.Invalid, new IgcTrack(tampered, Settings(), false).SignatureState);

            // AXFY files go to the SensorBox stand-in, which cannot verify.
            IgcTrack sensor = new IgcTrack(IgcFiles.Write("sensor.igc", "AXFYS01"), Settings(), false);
            Assert.Equal(Track.LoggerTypeEnum.BalloonLiveSensor, sensor.LoggerType);
            Assert.Equal("S01", sensor.LoggerID);
            Assert.Equal(Verifier.SignatureState.Invalid, sensor.SignatureState);
            Assert.Contains(sensor.GetMessages(), m => m.MessageText == "Signature invalid - File modified!");

            // An unrecognised logger prefix makes the constructor throw a plain Exception, while
            // setting IgnoreSignature lets the same file load.
            Assert.Throws<Exception>(() => new IgcTrack(IgcFiles.Write("unknown.igc", "AQQQ123"), Settings(), false));
            var ignore = Settings();
            ignore.IgnoreSignature = true;
            Assert.True(new IgcTrack(IgcFiles.Write("unknown.igc", "AQQQ123"), ignore, false).TrackLoaded);
        }

        [Fact]
        public void MessagesAreSortedOkWarningError()
        {
            var list = new AnalyzeMessageList
            {
                new AnalyzeMessageItem("e", AnalyzeMessageType.Error),
                new AnalyzeMessageItem("w2", AnalyzeMessageType.Warning),
                new AnalyzeMessageItem("o", AnalyzeMessageType.Ok),
                new AnalyzeMessageItem("w1", AnalyzeMessageType.Warning),
            };
            list.Sort();
            // Sorting orders by type as Ok, Warning, Error, and w1 lands before w2 although w2 was
            // added first, so ties are not left in insertion order.
            Assert.Equal(new[] { "o", "w1", "w2", "e" }, list.Select(m => m.MessageText));
            // GetWorstMessageType reports the most severe type present, here Error.
            Assert.Equal(AnalyzeMessageType.Error, list.GetWorstMessageType());

            // An unsigned file with the pilot's QNH 1013 (settings 1013.25) and an instrument
            // error of 2.5 m that the local table does not have.
            AnalyzeMessageList msgs = Flight().GetMessages();
            // After sorting, the missing-signature Error is last, at index 2, behind both
            // warnings.
            Assert.Equal(new[] { AnalyzeMessageType.Warning, AnalyzeMessageType.Warning, AnalyzeMessageType.Error }, msgs.Select(m => m.MessageType).ToArray());
            Assert.Equal("No signature found!", msgs[2].MessageText);
        }

        [Fact]
        public void InstrumentErrorTableCorrectsBarometricAltitude()
        {
            string file = Path.Combine(IgcFiles.Dir, "ierr.txt");
            File.WriteAllText(file, "# logger=tenths of a metre\nABC=25\nXYZ=-10\n");
            var ie = new InstrumentError(file);
            // Table values are tenths of a metre, so 25 gives 2.5 m and -10 gives -1 m, and a
            // logger absent from the table gives 0.
            Assert.Equal(2.5m, ie.GetInstrumentError("ABC"));
            Assert.Equal(-1m, ie.GetInstrumentError("XYZ"));
            Assert.Equal(0m, ie.GetInstrumentError("NOP"));

            AnalyzeSettings s = Settings();
            s.InstrError = ie;
            s.QNH = 1013;
            // With QNH set to the pilot's 1013 and ABC present in the table, both warnings from
            // the default flight disappear.
            IgcTrack t = Flight(s);
            Assert.Equal(144.5, t.Points[60].Altitude, 6);
            Assert.Single(t.GetMessages()); // only the missing signature

            File.WriteAllText(file, "ABC=x\n");
            // A value that is not a number makes the constructor throw rather than skip the line.
            Assert.Throws<Exception>(() => new InstrumentError(file));
        }

        [Fact]
        public void AnalyzeUsesTheChosenAltitudeAndGroundSpeed()
        {
            IgcTrack t = Flight();
            Position p = t.Points[200];
            // Altitude is filled from the source and unit chosen by the analyze settings when the
            // track is loaded.
            Assert.Equal(p.AltitudeQNEMeter, p.Altitude); // default: QNE in metres

            var gpsFeet = new AltitudeMode("", AltitudeMode.AltitudeUnit.Feet, AltitudeMode.AltitudeSource.GPS);
            AnalyzeSettings s = Settings(gpsFeet);
            t.UpdateAnalyze(s);
            // UpdateAnalyze recomputes Altitude on the existing point objects, here GPS metres
            // times 3.2808399 feet per metre.
            Assert.Equal(p.AltitudeGPSMeter * 3.2808399, p.Altitude, 6);
            // Altitude matches GetAltitude called with the same mode and QNH, so both paths give
            // the same value.
            Assert.Equal(p.GetAltitude(gpsFeet, s.QNH, 0, t.LoggerType), p.Altitude);

            // QNH below standard lowers a competition logger's altitude by 1 m per 0.119 hPa.
            var qnh = new AltitudeMode("", AltitudeMode.AltitudeUnit.Meter, AltitudeMode.AltitudeSource.BarometricQNH);
            // Example: QNH 1003.25 is 10 hPa below 1013.25, so the altitude drops by 10 / 0.119,
            // about 84.03 m.
            Assert.Equal(p.AltitudeQNEMeter - 10 / 0.119, p.GetAltitude(qnh, 1003.25, 0, t.LoggerType), 6);

            t.CalculateGroundSpeed();
            Assert.True(t.GroundSpeedAvailable);
            // Zero speed at point 10 means the fixes around it do not move.
            Assert.Equal(0, t.Points[10].GroundSpeed_kmh, 6);
            Assert.InRange(t.Points[200].GroundSpeed_kmh, 19.5, 20.5); // 3/1000 minute a second

            // Two fixes with the same time, 3/1000 minute apart: the second keeps the speed
            // before it, so no speed is infinite.
            string file = IgcFiles.Write("same.igc");
            string[] lines = File.ReadAllLines(file);
            int i = Array.FindIndex(lines, l => l.StartsWith("B090320"));
            // A B record's time is HHMMSS right after the B, so rewriting 090320 to 090319 gives
            // this fix the same time as the one before, while Substring(7) keeps its position.
            lines[i] = "B090319" + lines[i].Substring(7);
            File.WriteAllLines(file, lines);
            t = new IgcTrack(file, Settings(), true);
            // Every point must stay between 0 and 20.5 km/h, which dividing a distance by a zero
            // time step would break.
            Assert.All(t.Points.Values, q => Assert.InRange(q.GroundSpeed_kmh, 0, 20.5));
        }
    }
}
