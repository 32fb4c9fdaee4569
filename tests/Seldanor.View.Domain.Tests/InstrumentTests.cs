/*
 * Drives the domain end to end against a unit from StandInBaseUnits that carries a probe with one
 * boolean and one range setting. The constructor repeats the window's start-up order: it creates
 * the domain, takes its single instrument controller and hooks both error events into errors. It
 * then waits for discovery, adds a session and connects it, and waits until the session holds the
 * controller and one probe is listed. xUnit builds a new instance per test, so each test begins
 * connected with an empty session. Assertions placed right after a call rely on the call acting at
 * once, and WaitUntil covers the effects that come later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;
using X2Sdk;
using X2Sdk.Devices;
using X2Sdk.Models;
using Xunit;
using static Seldanor.View.Domain.Tests.TestHelpers;

namespace Seldanor.View.Domain.Tests
{
    /// <summary>The domain connected, as the window does it, to a stand-in base unit with a probe.</summary>
    public class InstrumentTests : IDisposable
    {
        private readonly BaseUnit unit;
        private readonly Sensor probe = new Sensor("X2Probe", "Probe");
        private readonly SelvoDorDomain domain;
        private readonly IInstrumentController x2;
        private readonly ISessionController session;
        private readonly List<string> errors = new List<string>();

        public InstrumentTests()
        {
            // Clearing first drops any units left behind by an earlier test.
            StandInBaseUnits.Clear();
            unit = StandInBaseUnits.Create("1234");
            probe.Settings.BooleanSettings.Add(new BooleanSensorSetting { Key = "beep", Name = "Beep", Value = true });
            probe.Settings.RangeSettings.Add(new RangeSensorSetting { Key = "delay", Name = "Delay", Min = 0, Max = 10, Step = 1, Value = 2 });
            unit.ConnectSensor(probe);
            domain = NewDomain();
            x2 = domain.ConnectionsHandler.EveryInstrumentController.Single();
            x2.LocalErrorOccurred += errors.Add;
            x2.ErrorOccurred += (e, message) => errors.Add(message);
            // The unit must be discovered before the session can connect to it by name.
            WaitUntil(() => x2.BaseUnitNames.Contains(unit.Name));
            session = domain.SessionsHandler.AddSessionController(string.Empty, null);
            session.ConnectInstrument(unit.Name, ConnectionType.Bluetooth);
            WaitUntil(() => session.InstrumentController == x2 && x2.ProbeStatus.Count == 1);
        }

        public void Dispose()
        {
            domain.Dispose();
            StandInBaseUnits.Clear();
        }

        /// <summary>
        /// Builds a one-item dose measurement with equal scaled and unscaled values; the id ties a
        /// progressed message to its later completion.
        /// </summary>
        private static Measurement Live(string id, MeasurementState state, decimal dose, string sessionId = null) => new Measurement
        {
            Id = id, SessionId = sessionId, DateTime = DateTime.Now, State = state, SensorKey = "X2Probe", SensorName = "Probe",
            Items = { new MeasurementItem { Key = "dose", Name = "Dose", ScaledValue = new ItemValue { Unit = "Gy", Value = dose, Digits = 2 },
                UnscaledValue = new ItemValue { Unit = "Gy", Value = dose, Digits = 2 } } }
        };

        [Fact]
        public void ConnectsToAFoundBaseUnitShowsItsSensorsAndDisconnects()
        {
            Assert.Equal(InstrumentStates.Connected, x2.InstrumentStatus.InstrumentState);
            Assert.Equal("X2 Base Unit", x2.InstrumentStatus.Name);
            Assert.Equal("1234", x2.InstrumentIdentity.SerialNumber);
            Assert.Equal(4, x2.InstrumentFirmware.PcInterfaceGeneration);
            Assert.NotNull(x2.InstrumentInfo);
            Assert.Equal("Store", x2.ProbeStatus.Single().Actions.Single().Key);
            Assert.True(domain.ConnectionsHandler.IsConnected);
            Assert.Same(x2, domain.InstrumentController);
            Assert.True(domain.ConnectionsHandler.AvailableInstruments.Single().IsConnected);

            // Picked in another session, a connected unit stays where it is, after the link comes back too.
            var other = domain.SessionsHandler.AddSessionController(string.Empty, null);
            other.ConnectInstrument(unit.Name, ConnectionType.Bluetooth);
            unit.Disconnect();
            WaitUntil(() => session.InstrumentController == x2 && x2.ProbeStatus.Count == 1);
            Assert.Null(other.InstrumentController);

            // Disconnecting by hand ends the link on the unit side too and empties the probe list.
            x2.DisconnectBu();

            Assert.False(unit.IsConnected);
            Assert.Equal(InstrumentStates.Disconnected, x2.InstrumentStatus.InstrumentState);
            Assert.Empty(x2.ProbeStatus);
            Assert.False(domain.ConnectionsHandler.IsConnected);
        }

        [Fact]
        public void AMeasurementSentByTheBaseUnitArrivesInTheActiveSession()
        {
            var received = new List<IMeasurement>();
            session.MeasurementReceivedFromInstrument += received.Add;
            LiveValue live = null;
            x2.LiveValueReceived += it => live = it;

            // A progressed message adds a StartTrigger entry at once, while the live value arrives
            // later, which is why the test waits for it.
            unit.SendMeasurement(Live("L1", MeasurementState.Progressed, 1m));
            var running = Assert.Single(session.Session.Measurements);
            Assert.Equal(MeasurementType.StartTrigger, running.Type);
            WaitUntil(() => live != null);
            Assert.Equal("Dose: 1 Gy", live.ToString());
            // The completion carrying the same id replaces that entry instead of adding a new one,
            // so the session still holds one measurement while received counts both messages.
            unit.SendMeasurement(Live("L1", MeasurementState.Completed, 1.25m));

            var measurement = Assert.Single(session.Session.Measurements);
            Assert.Equal(MeasurementType.Measurement, measurement.Type);
            Assert.Equal(1.25m, measurement.ScaledValues.Single().Value);
            Assert.Same(measurement, session.SelectedMeasurement);
            Assert.True(session.SessionDirty);
            Assert.Equal(new[] { "dose" }, session.Session.PanelLayouts.Single().Keys);
            Assert.Equal(2, received.Count);
        }

        [Fact]
        public void AnIncompleteMeasurementIsRemovedWhenTheUnitIsLost()
        {
            IMeasurement removed = null;
            session.IncompleteMeasurementRemovedAtDisconnect += m => removed = m;
            // A progressed measurement left open when the link drops is removed and reported, and
            // the removal does not mark the session dirty; the controller then reconnects by
            // itself.
            unit.SendMeasurement(Live("L1", MeasurementState.Progressed, 1m));

            unit.Disconnect();

            Assert.Empty(session.Session.Measurements);
            Assert.Equal("L1", removed.Id);
            Assert.False(session.SessionDirty);
            WaitUntil(() => x2.InstrumentStatus.InstrumentState == InstrumentStates.Connected);
        }

        [Fact]
        public void StoresSurveysZeroAdjustsAndChangesSettings()
        {
            unit.SendMeasurement(Live("L1", MeasurementState.Progressed, 3m));
            // Store turns the open live measurement into a completed one that the unit keeps, and
            // the unit then lists one session.
            x2.PerformAction("X2Probe", "Store");
            // The stored measurement replaces its in-progress entry.
            var stored = Assert.Single(session.Session.Measurements);
            Assert.Equal(MeasurementType.Completed, stored.Type);
            Assert.Equal(3m, stored.ScaledValues.Single().Value);
            Assert.Single(x2.GetSessionList());

            var survey = new SurveySensor("Survey meter");
            unit.ConnectSensor(survey);
            // Connecting a survey sensor adds a second probe entry keyed Survey, with three
            // actions.
            var surveyStatus = x2.ProbeStatus.Single(it => it.Key == "Survey");
            Assert.Equal(new[] { "Record", "ZeroAdjust", "ZeroReset" }, surveyStatus.Actions.Select(it => it.Key));
            x2.PerformAction("Survey", "Record");
            Assert.True(x2.IsSurveyMeasureOngoing);
            // Actions[0] is Record, a toggle whose State follows the measuring, so a second Record
            // returns the survey to Idle.
            Assert.True(((ToggleSensorAction)surveyStatus.Actions[0]).State);
            Assert.Equal(SurveyState.Measuring, x2.CurrentSurveyMode.State);
            x2.PerformAction("Survey", "Record");
            Assert.Equal(SurveyState.Idle, x2.CurrentSurveyMode.State);

            survey.HandScale(new SurveyScale(5, 3, false));
            x2.PerformAction("Survey", "ZeroAdjust");
            Assert.Equal(0, survey.Scale.Level);
            x2.PerformAction("Survey", "ZeroReset");
            Assert.Equal(3, survey.Scale.Level);

            // Settings edited on the object that GetProbeSettings returns reach the sensor through
            // SetProbeSettings. Items[1] is delay because the range setting was added after the
            // boolean one.
            var settings = x2.GetProbeSettings();
            Assert.Equal("X2Probe", settings.ProbeKey);
            ((BooleanSetting)settings.Items.Single(it => it.Key == "beep")).Value = false;
            ((RangeSetting)settings.Items.Single(it => it.Key == "delay")).Value = 7;
            x2.SetProbeSettings(settings);
            Assert.False(probe.Settings.BooleanSetting("beep").Value);
            Assert.Equal(7, probe.Settings.RangeSetting("delay").Value);
            Assert.Equal(7m, ((RangeSetting)x2.ProbeStatus.Single(it => it.Key == "X2Probe").Settings.Items[1]).Value);
            // errors also gathers ErrorOccurred, so the whole sequence raised neither kind of
            // error.
            Assert.Empty(errors);
        }

        [Fact]
        public void BrowsesTheStoredSessionsAndImportsTheirMeasurements()
        {
            unit.AddStoredMeasurement(Live("M1", MeasurementState.Completed, 1m, "S1"));
            unit.AddStoredMeasurement(Live("M2", MeasurementState.Completed, 2m, "S1"));
            var progress = new List<int>();
            x2.ProgressChanged += progress.Add;

            Assert.Equal("S1", x2.GetSessionList().Single().Key);
            var stored = x2.GetSession("S1");
            Assert.Equal(new[] { "M1", "M2" }, stored.MeasurementIds.Select(it => it.MeasurementId));
            // One id that the unit does not hold is added. The two found measurements still
            // import, and the single miss is reported once through errors with the count 1.
            x2.RetrieveMeasurements(stored.MeasurementIds.Concat(new[] { new MeasurementIdentifyer("S1", "gone") }).ToList());
            WaitUntil(() => errors.Any());

            Assert.Equal(string.Format(Language.Strings.Error_BU_CorruptedMeasurementsDuringTransfer, 1), errors.Single());
            Assert.Equal(new decimal?[] { 1m, 2m }, session.Session.Measurements.Select(it => it.ScaledValues.Single().Value));
            // Imported measurements keep their order and are numbered 1 and 2, and progress never
            // passes 100. A later live measurement still lands in the session, making 3.
            Assert.Equal(new[] { 2, 1 }, session.Session.Measurements.Select(it => it.Number).Reverse());
            Assert.True(progress.Any() && progress.All(it => it <= 100));
            unit.SendMeasurement(Live("L1", MeasurementState.Completed, 5m));
            Assert.Equal(3, session.Session.Measurements.Count);
        }

        [Fact]
        public void AnImportWhoseReadsAllFailKeepsTheSessionsMeasurements()
        {
            unit.SendMeasurement(Live("L1", MeasurementState.Completed, 5m));

            // When every read fails, the import leaves the session's existing measurement in
            // place.
            x2.RetrieveMeasurements(new List<MeasurementIdentifyer> { new MeasurementIdentifyer("S1", "gone") });
            WaitUntil(() => errors.Any());

            Assert.Equal(5m, Assert.Single(session.Session.Measurements).ScaledValues.Single().Value);
        }

        [Fact]
        public void ASessionGivenBeforeTheBaseUnitConnectsGetsItsMeasurements()
        {
            x2.DisconnectBu();
            var other = domain.SessionsHandler.AddSessionController(string.Empty, null);

            // Setting SessionController while disconnected makes the next ConnectBu deliver into
            // that session instead of the first one.
            x2.SessionController = other;
            x2.ConnectBu(unit.Name, unit.Address);
            WaitUntil(() => other.InstrumentController == x2 && x2.ProbeStatus.Count == 1);
            unit.SendMeasurement(Live("L1", MeasurementState.Completed, 5m));

            Assert.Single(other.Session.Measurements);
        }

        [Fact]
        public void UpdatesTheFirmwareAndSavesTheLogsAsZip()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            // The stream reaches the unit in the background, so the test polls for the file.
            x2.UpdateFirmwareVersion(new FileStream(file, FileMode.Open));
            WaitUntil(() => unit.Files.ContainsKey("/file/mnt/sdcard/update.zip"));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, unit.Files["/file/mnt/sdcard/update.zip"]);
            File.Delete(file);

            // With no logcat file on the unit the log export throws. Once both files exist, the
            // zip holds logcat.txt with its text and crachlogs.zip with the contents of logs.zip.
            Assert.Throws<IOException>(() => x2.GetInstrumentLogsAsZip());
            unit.Files["/logs/logcat.txt"] = Encoding.UTF8.GetBytes("log text");
            unit.Files["/logs/logs.zip"] = new byte[] { 9 };
            using (var zip = new ZipArchive(new MemoryStream(x2.GetInstrumentLogsAsZip())))
            {
                Assert.Equal("log text", new StreamReader(zip.GetEntry("logcat.txt").Open()).ReadToEnd());
                Assert.Equal(1, zip.GetEntry("crachlogs.zip").Length);
            }
        }

        [Fact]
        public void AnIncompatibleBaseUnitIsDisconnected()
        {
            x2.DisconnectBu();
            // This unit reports PcInterfaceGeneration 2, where the unit from
            // StandInBaseUnits.Create reports 4, and the controller answers with the compatibility
            // error and a disconnect.
            var old = new BaseUnit(new DeviceIdentity { Name = "X2 Base Unit", SerialNumber = "0001" },
                new Firmware { Name = "X2", VersionName = "0.9", PcInterfaceGeneration = 2 }) { Address = "00:80:25:00:01:00" };
            StandInBaseUnits.Add(old);

            x2.ConnectBu(old.Name, old.Address);
            WaitUntil(() => errors.Any());

            Assert.Equal(Language.Strings.X2Controller_OnInitCompleted_Base_unit_not_compatible_with_X2_View, errors.Single());
            Assert.False(old.IsConnected);
            Assert.Equal(InstrumentStates.Disconnected, x2.InstrumentStatus.InstrumentState);
        }
    }
}
