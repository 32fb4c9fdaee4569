/*
 * Round-trips session files through domain.FileIO. Generated XML of versions 0 to 2 is imported,
 * damaged or unknown files are refused, a session is saved and reopened, and sessions are exported
 * to CSV. Each test owns a fresh domain and a unique temporary folder that Dispose deletes. Open
 * runs the import through RunFileTask, returns the exception it reports or null, and always hands
 * back the session controller it added. The CSV tests parse each row by stripping its outer quotes
 * and splitting on quote, list separator, quote.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Schema;
using Seldanor.View.Domain.Session;
using Xunit;
using static Seldanor.View.Domain.Tests.TestHelpers;

namespace Seldanor.View.Domain.Tests
{
    public class SessionFileTests : IDisposable
    {
        private readonly SelvoDorDomain domain = NewDomain();
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SessionFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            domain.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>A session file of the version: v0 metadata has no key, only v2 waveforms have a time origin.</summary>
        private static string SessionXml(int version, string probeKeyAttribute = "probeKey=\"X2Probe\"")
        {
            var key = version == 0 ? "" : " key=\"SerialNumber\"";
            var origin = version >= 2 ? " timeOrigin=\"0.5\"" : "";
            // The waveform samples are the raw bytes of three floats in base64, laid out as
            // BitConverter lays them out on this machine.
            var samples = Convert.ToBase64String(new[] { 1f, 2f, 3f }.SelectMany(BitConverter.GetBytes).ToArray());
            return $@"<SessionFile version=""{version}""><Session><Measurements>
<Measurement id=""m1"" dateTime=""2024-05-06T10:11:12"" type=""Completed"" {probeKeyAttribute} probeName=""Probe"" tagged=""true"">
<Comment>first</Comment><Items><Item key=""Kvp"" name=""kVp"">
<ScaledValue unit=""kV""><Value digits=""1"">80.5</Value></ScaledValue><UnscaledValue unit=""kV""><Value digits=""1"">80.5</Value></UnscaledValue>
<Waveform sampleRate=""10""{origin} unit=""kV""><Samples>{samples}</Samples></Waveform></Item></Items>
<Settings><Setting name=""Filter"">Al</Setting></Settings>
<BaseUnitContext><SessionIndex>3</SessionIndex><SessionId>S1</SessionId><SessionStartDate>2024-05-06T10:00:00</SessionStartDate></BaseUnitContext>
<Metadata name=""Measurement"" text=""""{(version == 0 ? "" : " key=\"\"")}><Metadata name=""Probe"" text=""""{(version == 0 ? "" : " key=\"\"")}><Metadata name=""Serial"" text=""777""{key} /></Metadata></Metadata>
</Measurement></Measurements>
<PanelLayouts><PanelLayout columnsPerRow=""2"" probeKey=""X2Probe"" fontScale=""1"" name=""Probe""><Row>Kvp</Row></PanelLayout></PanelLayouts>
<DetectorIcons><DetectorIcon probeKey=""X2Probe"">AQID</DetectorIcon></DetectorIcons></Session></SessionFile>";
        }

        /// <summary>
        /// The controller is handed out before the import runs, so a failed import still leaves a
        /// controller to inspect.
        /// </summary>
        private Exception Open(string file, out ISessionController sessionController)
        {
            var controller = sessionController = domain.SessionsHandler.AddSessionController(string.Empty, null);
            return RunFileTask(domain.FileIO, () => domain.FileIO.ImportSession(file, controller));
        }

        private string Write(string name, string content)
        {
            var file = Path.Combine(folder, name);
            File.WriteAllText(file, content);
            return file;
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void OpensASessionOfEachVersion(int version)
        {
            // The number 3 matches the SessionIndex in BaseUnitContext. At sampleRate 10 the
            // samples fall 1000/10 = 100 apart, which gives x values 0, 100 and 200.
            var file = Write("s.rsv", SessionXml(version));
            Assert.Null(Open(file, out var sessionController));

            var measurement = Assert.Single(sessionController.Session.Measurements);
            Assert.Equal(3, measurement.Number);
            Assert.Equal(MeasurementType.Completed, measurement.Type);
            Assert.Equal(80.5m, measurement.UnscaledValues.Single().Value);
            Assert.Equal(new[] { 1f, 2f, 3f }, measurement.Waveforms.Single().YSamples);
            Assert.Equal(new[] { 0f, 100f, 200f }, measurement.Waveforms.Single().XSamples);
            // TimeOrigin defaults to 0 for files older than v2.
            Assert.Equal(version >= 2 ? 0.5f : 0f, measurement.Waveforms.Single().TimeOrigin);
            var serial = measurement.Metadata.Data.Single().Data.Single();
            Assert.Equal("777", serial.Text);
            Assert.Equal(version == 0 ? "" : "SerialNumber", serial.Key);
            Assert.Equal("Al", measurement.Settings.Single().Value);
            Assert.Equal("S1", measurement.MeasurementContext.SessionId);
            Assert.Equal(file, sessionController.FileName);
            Assert.False(sessionController.SessionDirty);
            Assert.Same(measurement, sessionController.SelectedMeasurement);
        }

        [Theory]
        [InlineData(7, "probeKey=\"X2Probe\"")]
        [InlineData(2, "")]
        public void RefusesAFileOfAnotherVersionOrADamagedOne(int version, string probeKeyAttribute)
        {
            // Version 7 is unknown, and the v2 case drops the probeKey attribute. Both are
            // rejected as XmlSchemaException with the same message, the exception is kept as
            // LastException, and nothing is added to the session.
            var file = Write("bad.rsv", SessionXml(version, probeKeyAttribute));
            var error = Open(file, out var sessionController);

            Assert.IsType<XmlSchemaException>(error);
            Assert.Equal("The file provided is in the wrong format.", error.Message);
            Assert.Same(error, domain.FileIO.LastException);
            Assert.Empty(sessionController.Session.Measurements);
        }

        [Fact]
        public void SavesASessionAndOpensItAgainWithTheSameContent()
        {
            // The source is a v2 file, so the time origin and keys have values to carry over; only
            // the comment changes before saving with version 2.
            Open(Write("s.rsv", SessionXml(2)), out var original);
            original.Session.Measurements[0].Comment = "changed";
            var saved = Path.Combine(folder, "saved.rsv");

            Assert.True(domain.FileIO.ExportSession(saved, original, 2));
            Assert.Null(Open(saved, out var reopened));

            var a = original.Session.Measurements.Single();
            var b = reopened.Session.Measurements.Single();
            // The fields are compared in one array so a mismatch shows all of them, and the
            // comment must be the changed one.
            Assert.Equal(new object[] { a.Id, a.Number, a.Type, a.DateTime, a.DetectorKey, a.DetectorName, a.Tagged, "changed" },
                new object[] { b.Id, b.Number, b.Type, b.DateTime, b.DetectorKey, b.DetectorName, b.Tagged, b.Comment });
            Assert.Equal(a.ScaledValues.Select(it => (it.Key, it.Label, it.Unit, it.Value, it.Digits)),
                b.ScaledValues.Select(it => (it.Key, it.Label, it.Unit, it.Value, it.Digits)));
            Assert.Equal(a.Waveforms.Single().YSamples, b.Waveforms.Single().YSamples);
            Assert.Equal(a.Waveforms.Single().TimeOrigin, b.Waveforms.Single().TimeOrigin);
            Assert.Equal(a.Settings, b.Settings);
            Assert.Equal("777", b.Metadata.Data.Single().Data.Single().Text);
            Assert.Equal(a.MeasurementContext.SessionStartDate, b.MeasurementContext.SessionStartDate);
            Assert.Equal(new[] { "Kvp" }, reopened.Session.PanelLayouts.Single().Keys);
            // Icon bytes read from the file survive the save under the same probe key.
            Assert.Equal(new byte[] { 1, 2, 3 }, reopened.Session.DetectorIcons["X2Probe"].Icon);
        }

        /// <summary>
        /// Builds a completed probe measurement whose Number is int.Parse(id), so ids must be
        /// numeric. Probe metadata with a serial and a model is added only when probeSerial is
        /// given.
        /// </summary>
        private static IMeasurement Measurement(string id, decimal dose, Dictionary<string, string> settings, string probeSerial)
        {
            var metadata = new Metadata();
            if (probeSerial != null)
            {
                var probe = new Metadata { Name = "Probe" };
                probe.Data.Add(new Metadata { Name = "Serial", Key = "SerialNumber", Text = probeSerial });
                probe.Data.Add(new Metadata { Name = "Model", Key = "Model", Text = "P" + id });
                metadata.Data.Add(probe);
            }
            var value = new MeasurementValue("Dose", "dose", "Gy", dose, 2, default(KeyValuePair<string, string>), null, false);
            return new X2Measurement(id, int.Parse(id), MeasurementType.Completed, new DateTime(2024, 1, 2, 3, 4, 5),
                "X2Probe", "Probe", new MeasurementContext("S1", id, new DateTime(2024, 1, 2)), new List<MeasurementValue> { value },
                new List<MeasurementValue> { value }, null, metadata, settings.ToList(), null, default(KeyValuePair<string, string>), false, "c" + id);
        }

        [Fact]
        public void ExportsASessionToCsvWithValuesSettingsAndMetadataInTheirColumns()
        {
            var sessionController = domain.SessionsHandler.AddSessionController(string.Empty, null);
            // The X2Probe layout listing dose decides which of the probe's values become columns.
            var panel = new PanelLayout { DetectorKey = "X2Probe" };
            panel.Keys.Add("dose");
            sessionController.AddPanelLayout(panel);
            sessionController.AddMeasurement(Measurement("1", 1.5m, new Dictionary<string, string> { ["A"] = "a1" }, null), false);
            sessionController.AddMeasurement(Measurement("2", 2.5m, new Dictionary<string, string> { ["A"] = "a2", ["B"] = "b2" }, "77"), false);
            var file = Path.Combine(folder, "s.csv");

            Assert.True(domain.FileIO.ExportCsvSession(file, sessionController));

            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // Only the first three lines are read, the header plus two rows, in code page 1252.
            // Date and Time, at indexes 2 and 3, are skipped in the row checks because their text
            // depends on the culture.
            var rows = File.ReadAllText(file, Encoding.GetEncoding(1252)).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Take(3)
                .Select(row => row.Substring(1, row.Length - 2).Split(new[] { "\"" + separator + "\"" }, StringSplitOptions.None)).ToList();
            // Each value takes a value column and an unnamed unit column. The probe serial goes
            // into S/N as "Probe: 77" rather than into a column of its own. Settings A and B and
            // the metadata model each get a column, left empty where a measurement lacks them.
            Assert.Equal(new[] { "No", "Sensor", "Date", "Time", "Dose", "", "S/N", "Comment", "A", "B", "Probe Model" }, rows[0]);
            Assert.Equal(new[] { "1", "Probe", "1.5", "Gy", "", "c1", "a1", "", "" }, rows[1].Take(2).Concat(rows[1].Skip(4)));
            Assert.Equal(new[] { "2", "Probe", "2.5", "Gy", "Probe: 77", "c2", "a2", "b2", "P2" }, rows[2].Take(2).Concat(rows[2].Skip(4)));
        }

        [Fact]
        public void ExportsASessionOfTwoSensorsToCsvWithTheSameColumns()
        {
            var sessionController = domain.SessionsHandler.AddSessionController(string.Empty, null);
            var probe = new PanelLayout { DetectorKey = "X2Probe" };
            probe.Keys.Add("dose");
            var survey = new PanelLayout { DetectorKey = "Survey" };
            // The survey layout key rate;peak yields two values, so the survey needs two value
            // pairs.
            survey.Keys.Add("rate;peak");
            sessionController.AddPanelLayout(probe);
            sessionController.AddPanelLayout(survey);
            sessionController.AddMeasurement(Measurement("1", 1.5m, new Dictionary<string, string> { ["A"] = "a1" }, null), false);
            var values = new List<MeasurementValue> { new MeasurementValue("Rate", "rate", "Gy/s", 0.5m, 2, default(KeyValuePair<string, string>), null, false),
                new MeasurementValue("Peak", "peak", "Gy/s", 0.75m, 2, default(KeyValuePair<string, string>), null, false) };
            sessionController.AddMeasurement(new X2Measurement("2", 2, MeasurementType.Completed, new DateTime(2024, 1, 2, 3, 4, 6), "Survey", "Survey",
                new MeasurementContext("S1", "2", new DateTime(2024, 1, 2)), values, values, null, new Metadata(),
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("A", "a2") }, null, default(KeyValuePair<string, string>), false, "c2"), false);
            var file = Path.Combine(folder, "s.csv");

            Assert.True(domain.FileIO.ExportCsvSession(file, sessionController));

            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var rows = File.ReadAllText(file, Encoding.GetEncoding(1252)).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Take(3)
                .Select(row => row.Substring(1, row.Length - 2).Split(new[] { "\"" + separator + "\"" }, StringSplitOptions.None)).ToList();
            // Columns follow each value's place within its sensor's layout. The probe's dose and
            // the survey's rate share the first pair, and the survey's peak alone fills the
            // second, which the probe row leaves empty.
            Assert.Equal(new[] { "Peak", "", "S/N", "Comment", "A" }, rows[0].Skip(6));
            Assert.Equal(new[] { "1", "Probe", "1.5", "Gy", "", "", "", "c1", "a1" }, rows[1].Take(2).Concat(rows[1].Skip(4)));
            Assert.Equal(new[] { "2", "Survey", "0.5", "Gy/s", "0.75", "Gy/s", "", "c2", "a2" }, rows[2].Take(2).Concat(rows[2].Skip(4)));
        }
    }
}
