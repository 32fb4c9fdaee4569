/*
 * Adapts one base unit, reached through BuConnectionHandler, to IInstrumentController. It relays
 * the handler's connection, capability and base-unit-list events onto the UI dispatcher. It turns
 * SDK sensors into ProbeStatus entries and SDK settings into ProbeSettings, and feeds SDK
 * measurements into the SessionController. Control enters mostly through handler events:
 * BuConnected runs InitBaseUnit via DoWork, which checks interface compatibility, reads the icon
 * and meta files, and raises InstrumentInitialized. Assigning SessionController subscribes to the
 * base unit's sensor and measurement events. Bulk work (RetrieveMeasurements, firmware upload)
 * also goes through DoWork, reports progress through BackgroundWorker, and detaches live
 * measurement handling while a transfer runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Seldanor.View.Domain.InstrumentCommunication.SdkAdapter;
using Seldanor.View.Domain.Properties;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;
using X2Sdk;
using X2Sdk.Devices;
using X2Sdk.Exceptions;
using X2Sdk.Interfaces;
using X2Sdk.Models;
using X2Sdk.Translators;
using Image = System.Drawing.Image;
using Seldanor.View.Language;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    public sealed class X2ControllerSDK : ThreadHandler, IInstrumentController
    {
        /// <summary>
        /// Static lock shared by every instance. AddIcon holds it so that icon assignments coming
        /// from DoWork and from dispatcher callbacks do not interleave.
        /// </summary>
        private readonly static Object Mutex = new Object();
        public event Action<string> LocalErrorOccurred;
        public event EventHandler<InstrumentFailureArgs> InstrumentFailure;
        public event EventHandler CapabilityChanged;
        public event EventHandler BaseunitsChanged;
        public event Action<IInstrumentController> InstrumentInitialized;
        public event Action<ConnectionState> ConnectionStateChanged;
        public event Action<IInstrumentController> TimeNeedsToBeSynchronize;
        public event Action<SurveyModeChangedArgs> SurveyModeChanged;
        public event Action<DoseBarChangedArgs> DoseBarChanged;
        public Guid DebugId = Guid.NewGuid();

        public InstrumentStatus InstrumentStatus => instrumentStatus;
        public string PreferredBaseUnitName
        {
            get => buConnectionHandler.PreferredBaseUnitName;
            set => buConnectionHandler.PreferredBaseUnitName = value;
        }
        private SessionController mySessionController;
        private readonly BuConnectionHandler buConnectionHandler;
        private readonly InstrumentStatus instrumentStatus;
        /// <summary>
        /// Caches for InstrumentFirmware and InstrumentIdentity. The same object is handed out
        /// again until the compared fields of the SDK data change.
        /// </summary>
        private BuFirmware lastFirmware;
        private Identity lastIdentity;
        private DomainDispatcher myDispatcher;
        /// <summary>
        /// Gate for ConnectedBuOnMeasurementReceived. It is set when InitBaseUnit succeeds and when
        /// a sensor connects. It is cleared when the base unit disconnects and when no sensor units
        /// remain.
        /// </summary>
        private bool listenToMeasurements;
        /// <summary>
        /// Static, so it is shared across instances. RetrieveMeasurements resets it to zero before
        /// each transfer and counts failed reads in it, and ShowCorruptedMeasurementsError turns a
        /// non-zero count into an exception.
        /// </summary>
        private static int nrOfCorruptMeasurements;
        /// <summary>
        /// Starts as Manual/Idle and is replaced only by SurveySensorOnSurveyModeChanged.
        /// IsSurveyMeasureOngoing, and with it the "Record" toggle in PerformAction, reads this
        /// cached value rather than asking the sensor.
        /// </summary>
        private SurveyMode latestSurveyMode = new SurveyMode(SurveyTrigMode.Manual, SurveyState.Idle);

        /// <summary>
        /// Clears the preferred base-unit name before asking the handler to disconnect. ConnectBu
        /// calls this before every new connection.
        /// </summary>
        public void DisconnectBu()
        {
            PreferredBaseUnitName = string.Empty;
            buConnectionHandler.Disconnect();
        }
        public ObservableCollection<ProbeStatus> ProbeStatus { get; private set; }
        public byte[] InstrumentInfo { get; private set; }
        /// <summary>
        /// Fixed generation of this side of the PC interface. InitBaseUnit passes it as the second
        /// argument of AreCompatiblePcInterfaceGenerations.
        /// </summary>
        public int PcInterfaceGeneration => 4;

        /// <summary>
        /// Returns null when no base unit or no firmware is present. A new BuFirmware copy is made
        /// only when the name or version code differs from the cached one; VersionName and
        /// PcInterfaceGeneration are not part of that comparison.
        /// </summary>
        public BuFirmware InstrumentFirmware
        {
            get
            {
                if (buConnectionHandler.ConnectedBu == null)
                {
                    return null;
                }

                var firmware = buConnectionHandler.ConnectedBu.Firmware;
                if (firmware == null)
                {
                    return null;
                }

                if (lastFirmware != null && lastFirmware.VersionCode == firmware.VersionCode
                    && lastFirmware.Name == firmware.Name)
                {
                    return lastFirmware;
                }
                lastFirmware = new BuFirmware(firmware.Name, firmware.VersionCode, firmware.VersionName,
                        firmware.PcInterfaceGeneration);
                return lastFirmware;
            }
        }

        /// <summary>
        /// Compared by UniqueId alone. A base unit with the same UniqueId keeps returning the
        /// cached Identity, even if its name or serial number reads differently.
        /// </summary>
        public Identity InstrumentIdentity
        {
            get
            {
                var identity = buConnectionHandler.ConnectedBu?.Identity;
                if (identity == null)
                {
                    return null;
                }
                if (lastIdentity != null && lastIdentity.UniqueId == identity.UniqueId)
                {
                    return lastIdentity;
                }
                lastIdentity = new Identity(identity.Name, identity.ArticleNumber, identity.SerialNumber,
                        identity.UniqueId);
                return lastIdentity;
            }
        }

        /// <summary>
        /// Returns the cached identity without touching the base unit. Nothing in this class clears
        /// it, so it still holds the last identity read after a disconnect.
        /// </summary>
        public Identity LastIdentity => lastIdentity;

        /// <summary>
        /// Only the name is passed to the already-connected check. When that check fails, the
        /// current base unit is dropped first and then the handler connects to the given name and
        /// address.
        /// </summary>
        public void ConnectBu(string name, string address)
        {
            if (ConnectionHelper.IsConnectedTo(name, this))
            {
                return;
            }
            DisconnectBu();
            buConnectionHandler.ConnectBu(name, address);
        }
        /// <summary>
        /// Dereferences ConnectedBu directly, so a base unit must be connected. The result is null
        /// when it reports no sensor settings.
        /// </summary>
        public ProbeSettings GetProbeSettings()
        {
            return ParseBuSensorSettings(buConnectionHandler.ConnectedBu.SensorSettings);
        }
        /// <summary>
        /// Entry point used for a whole Sensor (SensorPropertyChanged). It returns null for a
        /// missing sensor and otherwise defers to the SensorSettings overload.
        /// </summary>
        private static ProbeSettings ParseBuSensorSettings(Sensor sensor)
        {
            if (sensor == null)
            {
                return null;
            }
            return ParseBuSensorSettings(sensor.Settings);
        }
        /// <summary>
        /// Each key is tested as boolean, then enum, then range, and the first kind that matches
        /// decides the item. Keys of any other kind are left out of the result. The items keep the
        /// order of settings.Keys.
        /// </summary>
        private static ProbeSettings ParseBuSensorSettings(SensorSettings settings)
        {
            if (settings == null)
            {
                return null;
            }

            var probeSettings = new ProbeSettings
            {
                ProbeKey = settings.SensorKey
            };
            foreach (var key in settings.Keys)
            {
                if (settings.HasBooleanSetting(key))
                {
                    probeSettings.Items.Add(new BooleanSetting
                    {
                        Key = key,
                        Name = settings.BooleanSetting(key).Name,
                        Value = settings.BooleanSetting(key).Value
                    });
                }
                else if (settings.HasEnumSetting(key))
                {
                    var setting = settings.EnumSetting(key);
                    var enumSetting = new EnumSetting
                    {
                        Key = key,
                        Name = setting.Name
                    };
                    foreach (var item in setting.Entries)
                    {
                        enumSetting.Entries.Add(new EnumSettingEntry()
                        {
                            Key = item.Key,
                            Name = item.Name
                        });
                    }

                    // Only the key of the selected entry is stored as Value. SetProbeSettings
                    // later looks that key up again among the SDK entries.
                    enumSetting.Value = setting.Value.Key;

                    probeSettings.Items.Add(enumSetting);
                }
                else if (settings.HasRangeSetting(key))
                {
                    probeSettings.Items.Add(new RangeSetting
                    {
                        Key = key,
                        Name = settings.RangeSetting(key).Name,
                        Max = (decimal)settings.RangeSetting(key).Max,
                        Min = (decimal)settings.RangeSetting(key).Min,
                        Step = (decimal)settings.RangeSetting(key).Step,
                        Unit = settings.RangeSetting(key).Unit,
                        Value = (decimal)settings.RangeSetting(key).Value
                    });
                }
            }

            return probeSettings;
        }

        /// <summary>
        /// Silently does nothing without settings or a connected base unit. Items are written into
        /// the object read from SensorSettings, and that object is assigned back to the property
        /// once, after all items are applied.
        /// </summary>
        public void SetProbeSettings(ProbeSettings probeSettings)
        {
            if (probeSettings == null)
            {
                return;
            }

            if (buConnectionHandler == null)
            {
                return;
            }

            if (buConnectionHandler.ConnectedBu == null)
            {
                return;
            }

            var settings = buConnectionHandler.ConnectedBu.SensorSettings;

            var booleanSettings = settings.BooleanSettings;
            var enumSettings = settings.EnumSettings;
            var rangeSettings = settings.RangeSettings;

            foreach (var probeSetting in probeSettings.Items)
            {
                if (probeSetting is BooleanSetting)
                {
                    // First throws InvalidOperationException when the base unit has no setting
                    // with this key, which stops the loop before the assignment back.
                    booleanSettings.First(x => x.Key == probeSetting.Key).Value = ((BooleanSetting)probeSetting).Value;
                }
                else if (probeSetting is EnumSetting)
                {
                    var setting = enumSettings.First(x => x.Key == probeSetting.Key);
                    // The chosen enum entry is found by its key. A value with no matching entry
                    // throws in First, like a missing setting key.
                    setting.Value = setting.Entries.First(x => x.Key == ((EnumSetting)probeSetting)?.Value);
                }
                else if (probeSetting is RangeSetting)
                {
                    // The decimal held by the UI model is converted back to the double the SDK
                    // setting uses.
                    rangeSettings.First(x => x.Key == probeSetting.Key).Value = (double)((RangeSetting)probeSetting).Value;
                }
            }
            buConnectionHandler.ConnectedBu.SensorSettings = settings;
        }

        /// <summary>
        /// The status starts Disconnected with Key "BaseUnit". IsBaseunit compares icon keys
        /// against that Key, so icons read as "BaseUnit" go to the instrument and not to a probe.
        /// The handler receives this same InstrumentStatus instance and a reference to this
        /// controller.
        /// </summary>
        public X2ControllerSDK(Dispatcher dispatcher,
            ConnectionMode initialConnectionMode,
            List<string> reservedAddresses = null)
        {
            myDispatcher = dispatcher;
            instrumentStatus = new InstrumentStatus
            {
                InstrumentState = InstrumentStates.Disconnected,
                Key = "BaseUnit",
                ConnectionType = ConnectionType.None,
                Name = string.Empty
            };
            ProbeStatus = new ObservableCollection<ProbeStatus>();
            buConnectionHandler = new BuConnectionHandler(dispatcher, initialConnectionMode,
                instrumentStatus, reservedAddresses, this);

            buConnectionHandler.BuConnected += buConnectionHandler_BuConnected;
            buConnectionHandler.BuDisconnected += buConnectionHandler_BuDisconnected;

            buConnectionHandler.ConnectionStateChanged += BuConnectionHandlerOnConnectionStateChanged;
            buConnectionHandler.ConnectionFailed += BuConnectionHandlerOnConnectionFailed;
            buConnectionHandler.BaseunitsChanged += BuConnectionHandlerOnBaseunitsChanged;
            buConnectionHandler.CapabilityChanged += BuConnectionHandlerOnCapabilityChanged;
        }
        /// <summary>
        /// Kept apart from the constructor, so InitHandler is only called after all handler
        /// subscriptions above are in place.
        /// </summary>
        public void StartInit()
        {
            buConnectionHandler.InitHandler();
        }
        /// <summary>
        /// Returns null both when no base unit is connected and when ReadSessionList throws any
        /// exception, so callers cannot tell those cases apart.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, DateTime>> GetSessionList()
        {
            if (buConnectionHandler == null)
            {
                return null;
            }
            if (buConnectionHandler.ConnectedBu == null)
            {
                return null;
            }

            try
            {
                return buConnectionHandler.ConnectedBu.ReadSessionList();
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike GetSessionList, exceptions from ReadSession are not caught and reach the caller.
        /// </summary>
        public SimpleSession GetSession(string sessionId)
        {
            if (buConnectionHandler == null)
            {
                return null;
            }
            if (buConnectionHandler.ConnectedBu == null)
            {
                return null;
            }

            var session = buConnectionHandler.ConnectedBu.ReadSession(sessionId);
            if (session == null)
            {
                return null;
            }
            return SdkSession2SimpleSession(session);
        }
        /// <summary>
        /// Copies only the session header and one MeasurementIdentifyer per measurement entry, each
        /// paired with the session id. The measurement data itself is read later by
        /// RetrieveMeasurements.
        /// </summary>
        private static SimpleSession SdkSession2SimpleSession(MeasurementSession session)
        {
            var simpleSession = new SimpleSession
            {
                MeasurementIds = new List<MeasurementIdentifyer>()
            };
            simpleSession.Id = session.Id;
            simpleSession.StartDate = session.StartDate;
            simpleSession.StopDate = session.StopDate;
            simpleSession.SensorKey = session.SensorKey;
            simpleSession.SensorName = session.SensorName;
            foreach (var measurement in session.Measurements)
            {
                simpleSession.MeasurementIds.Add(new MeasurementIdentifyer(session.Id, measurement));
            }
            return simpleSession;
        }
        /// <summary>
        /// Live measurements are detached and the incomplete measurement is dropped before the
        /// background work starts, so no live value lands between the clear and the reinsert. The
        /// worker keeps the completed measurements, clears the session, reads each selected
        /// measurement, and reinserts everything sorted by time.
        /// </summary>
        public void RetrieveMeasurements(List<MeasurementIdentifyer> selectedMeasurements)
        {
            buConnectionHandler.ConnectedBu.MeasurementReceived -= ConnectedBuOnMeasurementReceived;
            mySessionController.RemoveLastIncompleteMeasurement();
            nrOfCorruptMeasurements = 0;
            mySessionController.BulkMode = true;
            DoWork(() =>
            {
                try
                {
                    // Only Completed measurements survive the refill. Any other measurement still
                    // in the session is lost with ClearMeassurements.
                    var existingMeasurements = new List<IMeasurement>(mySessionController.Session.Measurements.ToList().Where(it => it.Type == MeasurementType.Completed));
                    mySessionController.ClearMeassurements();

                    // Pairs of session id and measurement id, in the order the measurements were
                    // selected.
                    var idVector = new List<KeyValuePair<string, string>>();
                    foreach (var selectedMeasurement in selectedMeasurements)
                    {
                        idVector.Add(new KeyValuePair<string, string>(selectedMeasurement.SessionId, selectedMeasurement.MeasurementId));
                    }
                    var fetchedMeasurements = new List<X2Sdk.Models.Measurement>();
                    var j = 1;
                    // Progress runs over two passes, one for the fetch and one for the insert, so
                    // the total counts the selected measurements twice and the existing ones once.
                    // With 10 selected and 5 existing, the fetch pass reports 4% to 40%.
                    var totalAmount = 2 * selectedMeasurements.Count + existingMeasurements.Count;
                    foreach (var pair in idVector)
                    {
                        try
                        {
                            var percent = j++ / (double)totalAmount * 100;
                            BackgroundWorker.ReportProgress((int)Math.Round(percent));
                            var measurement = buConnectionHandler.ConnectedBu.ReadMeasurement(pair.Key, pair.Value);

                            fetchedMeasurements.Add(measurement);
                        }
                        catch (Exception)
                        {
                            // A failed read is counted and skipped, so one bad measurement does
                            // not abort the others. The count is reported in the finally block.
                            nrOfCorruptMeasurements++;
                        }
                    }

                    // Icons and panel layouts for every fetched sensor key are added before
                    // CreateColumns and the inserts run.
                    foreach (var sdkMeasurement in fetchedMeasurements)
                    {
                        UpdateIconAndPanelForMeasurement(sdkMeasurement);
                    }

                    // Every fetched measurement is parsed, and any that parse as Empty are
                    // dropped.
                    var allMeasurements = new List<IMeasurement>(fetchedMeasurements
                        .ConvertAll(MeasurementParserSdk.ParseMeasurementFromBaseUnit)
                        .Where(x => x.Type != MeasurementType.Empty).ToList());
                    // Select latest measurement data
                    var lastMeasurement = allMeasurements.Any()
                        ? allMeasurements.Aggregate((i1, i2) => i1.DateTime > i2.DateTime ? i1 : i2)
                        : null;
                    // When nothing new was read (all reads failed or all parsed as Empty), the
                    // session is refilled with the existing measurements alone.
                    if (allMeasurements.Any() || existingMeasurements.Any())
                    {
                        allMeasurements.AddRange(existingMeasurements);

                        mySessionController.CreateColumns(allMeasurements);

                        // Blocks the worker, polling every 100 ms, until the session controller
                        // reports that the columns created just above are loaded.
                        while (!mySessionController.ColumnLoaded)
                        {
                            Thread.Sleep(100);
                        }
                        // Measurements with equal timestamps are ordered by Number.
                        var sortedList = allMeasurements.OrderBy(it => it.DateTime).ThenBy(it => it.Number).ToList();
                        foreach (var measurement in sortedList)
                        {
                            var percent = j++ / (double)totalAmount * 100;
                            // j is incremented after percent is computed, so only every other
                            // insert reports. With 10 selected and 5 existing (total 25), j is 11
                            // after the fetch pass. The first insert computes 44% and reports it
                            // (j becomes 12), the second computes 48% and skips (j becomes 13),
                            // and the third reports 52%.
                            if (j % 2 == 0)
                            {
                                BackgroundWorker.ReportProgress((int)Math.Round(percent));
                            }
                            mySessionController.InsertOneMeasurement(measurement);
                            Thread.Sleep(5);
                        }
                        // lastMeasurement is null when the session was refilled only from existing
                        // measurements, and that null is passed on as-is.
                        mySessionController.SelectAnotherMeasurement(lastMeasurement);
                    }

                    // Reported on every run that gets here, even when nothing was inserted.
                    // SessionDirty is likewise set without checking for changes.
                    BackgroundWorker.ReportProgress(100);
                    mySessionController.SessionDirty = true;
                }
                catch (IOException e)
                {
                    // Only IOException is rewrapped with the disconnected-during-transfer message;
                    // other exceptions propagate unchanged.
                    throw new IOException(Strings.Error_BU_DisconnectedDuringTransfer, e);
                }
                finally
                {
                    // Runs on success and on failure: bulk mode ends and the live handler detached
                    // at the start is attached again. If ShowCorruptedMeasurementsError throws
                    // while another exception is propagating, the new exception replaces it.
                    mySessionController.BulkMode = false;
                    buConnectionHandler.ConnectedBu.MeasurementReceived += ConnectedBuOnMeasurementReceived;

                    ShowCorruptedMeasurementsError();
                }
            });
        }
        /// <summary>
        /// Returns normally when no read failed. Otherwise it throws an IOException whose message
        /// is formatted with the failure count from the last transfer.
        /// </summary>
        private static void ShowCorruptedMeasurementsError()
        {
            if (nrOfCorruptMeasurements <= 0)
            {
                return;
            }
            throw new IOException(string.Format(Strings.Error_BU_CorruptedMeasurementsDuringTransfer,
                nrOfCorruptMeasurements));
        }
        /// <summary>
        /// The stream belongs to this method and is disposed whatever the outcome. The whole file
        /// is read into memory, the worker waits two seconds, and the buffer is written to the base
        /// unit while UpdateProgressCallback reports progress. Any failure comes back as an
        /// IOException with the firmware-update message.
        /// </summary>
        public void UpdateFirmwareVersion(FileStream fileStream)
        {
            DoWork(() =>
            {
                try
                {
                    var buffer = new byte[fileStream.Length];
                    var bytesAvailable = (int)fileStream.Length;
                    var offset = 0;
                    // Read may return fewer bytes than requested, so the loop keeps filling from
                    // the current offset. A zero return means end of stream and stops the loop,
                    // leaving the rest of the buffer zeroed.
                    while (bytesAvailable > 0)
                    {
                        var bytesRead = fileStream.Read(buffer, offset, bytesAvailable);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        offset += bytesRead;
                        bytesAvailable -= bytesRead;
                    }
                    Thread.Sleep(2000);
                    buConnectionHandler.ConnectedBu.Connection.WriteFile("/file/mnt/sdcard/update.zip", buffer,
                        UpdateProgressCallback); // This seems to block the measurements.
                }
                catch (Exception e)
                {
                    // The stream is disposed here and again in finally; a second Dispose on a
                    // FileStream has no further effect.
                    fileStream.Dispose();
                    throw new IOException(Strings.X2Controller_UpdateFirmwareVersion_Failed_updating_base_unit, e);
                }
                finally
                {
                    fileStream.Dispose();
                }
            });
        }
        /// <summary>
        /// Turns the SDK's current/maximum pair into a percentage; for example, 50 of 200 reports
        /// 25. The float result is truncated, not rounded.
        /// </summary>
        private void UpdateProgressCallback(string fileName, int currentProgress, int maxProgress)
        {
            BackgroundWorker.ReportProgress((int)(100f * ((float)currentProgress / maxProgress)));
        }
        /// <summary>
        /// Reads the check file through the handler's Connection, decodes it as UTF-8 and
        /// deserializes it into an UpdateCheck. Read or parse errors are not caught.
        /// </summary>
        public UpdateCheck UpdatePossible()
        {
            var buffer = buConnectionHandler.Connection.ReadFile("/update/check.xml", null);
            return UpdateCheck.Deserialize(System.Text.Encoding.UTF8.GetString(buffer));
        }
        /// <summary>
        /// Builds an in-memory zip with two entries and fetches each entry independently, so one
        /// failure does not skip the other. If either failed, the archive is discarded and a single
        /// IOException lists the failed parts.
        /// </summary>
        public byte[] GetInstrumentLogsAsZip()
        {
            var failedFetchingLogTypes = new List<string>();
            using (var returnStream = new MemoryStream())
            {
                // leaveOpen is true because disposing the archive writes its central directory and
                // would otherwise also close returnStream before ToArray is called.
                using (var archive = new System.IO.Compression.ZipArchive(returnStream, ZipArchiveMode.Create, true))
                {
                    try
                    {
                        using (var logcatOut = archive.CreateEntry("logcat.txt").Open())
                        {
                            // The log bytes are decoded as UTF-8 and written back through
                            // StreamWriter, whose default encoding is UTF-8 without a byte-order
                            // mark.
                            using (var writer = new StreamWriter(logcatOut))
                            {
                                writer.Write(System.Text.Encoding.UTF8.GetString(
                                    buConnectionHandler.Connection.ReadFile("/logs/logcat.txt", null)));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        failedFetchingLogTypes.Add("Failed reading logcat.");
                    }

                    try
                    {
                        using (var crashlogsOut = archive.CreateEntry("crachlogs.zip").Open())
                        {
                            var zippedCrashLogs = buConnectionHandler.Connection.ReadFile("/logs/logs.zip", null);
                            // The crash logs arrive already zipped and are copied byte for byte as
                            // a nested entry.
                            crashlogsOut.Write(zippedCrashLogs, 0, zippedCrashLogs.Length);
                        }
                    }
                    catch (Exception)
                    {
                        failedFetchingLogTypes.Add("Failed reading crash logs.");
                    }
                }

                if (failedFetchingLogTypes.Any())
                {
                    throw new IOException(string.Join(", ", failedFetchingLogTypes));
                }
                return returnStream.ToArray();
            }
        }
        /// <summary>
        /// A no-op when no base unit is connected, which lets PerformAction call it
        /// unconditionally.
        /// </summary>
        public void StoreMeasurement()
        {
            if (buConnectionHandler.ConnectedBu == null)
            {
                return;
            }
            buConnectionHandler.ConnectedBu.StoreMeasurement();
        }
        public void SearchBaseUnits()
        {
            buConnectionHandler.SearchBaseUnits();
        }
        public bool HasActiveConnectionMode => buConnectionHandler.HasActiveConnectionMode;

        public bool IsCapableToSearch => buConnectionHandler.IsCapableToSearch;

        public string ConnectionAddress => buConnectionHandler.ConnectionAddress;

        /// <summary>
        /// Looks only at the first probe, so a survey sensor counts only when it is first in
        /// ProbeStatus.
        /// </summary>
        public bool IsConnectedToSurvey
        {
            get
            {
                if (ProbeStatus.Count < 1)
                {
                    return false;
                }
                return ProbeStatus[0].Key == "Survey";
            }
        }
        public bool IsSurveyMeasureOngoing => latestSurveyMode.State == SurveyState.Measuring;

        /// <summary>
        /// Always zero; nothing here tracks waiting time.
        /// </summary>
        public int RemainingWaitTimeForOngoingData => 0;

        /// <summary>
        /// These four survey commands dereference ConnectedBu without a null check, so a base unit
        /// must be connected.
        /// </summary>
        public void StartSurvey()
        {
            buConnectionHandler.ConnectedBu.StartRecordSurvey();
        }

        public void StopSurvey()
        {
            buConnectionHandler.ConnectedBu.StopRecordSurvey();
        }

        public void ZeroAdjust()
        {
            buConnectionHandler.ConnectedBu.ZeroAdjustSurvey();
        }

        public void ZeroReset()
        {
            buConnectionHandler.ConnectedBu.ZeroResetSurvey();
        }

        /// <summary>
        /// Unlike IsSurveyMeasureOngoing, this queries the sensor on every access. It returns null
        /// when there is no base unit, no sensor keyed "Survey", a sensor of another type, or no
        /// survey mode.
        /// </summary>
        public SurveyMode CurrentSurveyMode
        {
            get
            {
                var probe = buConnectionHandler?.ConnectedBu?.Sensors?
                    .FirstOrDefault(x => x.Key == "Survey") as SurveySensor;
                if (probe == null)
                {
                    return null;
                }

                var sdkSurveyMode = probe.SurveyMode;
                if (sdkSurveyMode == null)
                {
                    return null;
                }

                return SurveyModeMappers.MapSurveyMode(sdkSurveyMode);
            }
        }
        /// <summary>
        /// Logs the exception message when there is one. LocalErrorOccurred is then raised directly
        /// on the calling thread, not through the dispatcher; for InitBaseUnit failures that is the
        /// DoWork callback.
        /// </summary>
        private void NotifyLocalErrorOccurred(Exception e, string message)
        {
            if (e != null && !string.IsNullOrEmpty(e.Message))
            {
                RsVLogger.Log(e.Message);
            }

            ShowErrorAndStackTrace(e);

            LocalErrorOccurred?.Invoke(message);
        }

        private static void ShowErrorAndStackTrace(Exception e)
        {
        }

        private void BuConnectionHandlerOnCapabilityChanged(object sender, EventArgs eventArgs)
        {
            OnCapabilityChanged(sender, eventArgs);
        }

        /// <summary>
        /// Posted asynchronously on the dispatcher with the original sender, which is the
        /// connection handler and not this controller.
        /// </summary>
        private void OnCapabilityChanged(object sender, EventArgs eventArgs)
        {
            if (CapabilityChanged == null)
            {
                return;
            }
            myDispatcher.BeginInvoke(CapabilityChanged, sender, eventArgs);
        }

        private void BuConnectionHandlerOnBaseunitsChanged(object sender, EventArgs eventArgs)
        {
            OnBaseunitsChanged(sender, eventArgs);
        }
        /// <summary>
        /// Same relay as OnCapabilityChanged: posted asynchronously with the handler as sender.
        /// </summary>
        private void OnBaseunitsChanged(object sender, EventArgs eventArgs)
        {
            if (BaseunitsChanged == null)
            {
                return;
            }
            myDispatcher.BeginInvoke(BaseunitsChanged, sender, eventArgs);
        }

        /// <summary>
        /// Bluetooth failures always raise InstrumentFailure, and they raise a local error only
        /// when the link had been connected. That local error uses the FailureStrings text, falling
        /// back to the exception message when the text is empty. Other connection types skip
        /// InstrumentFailure and always raise a local error, with the connect-fail text for
        /// ConnectionFailUnknownReason and "Undefined error" for any other failure.
        /// </summary>
        private void BuConnectionHandlerOnConnectionFailed(object sender, InstrumentFailureArgs instrumentFailureArgs)
        {
            if (instrumentFailureArgs.ConnectionType == ConnectionType.Bluetooth)
            {
                OnInstrumentFailure(this, instrumentFailureArgs);
                if (instrumentFailureArgs.WasConnected)
                {
                    var message = FailureStrings.GetString(
                        instrumentFailureArgs.Failure,
                        ConnectionType.Bluetooth, InstrumentStates.Connected, ConnectionMode);
                    if (string.IsNullOrEmpty(message))
                    {
                        message = instrumentFailureArgs.Exception.Message;
                    }
                    NotifyLocalErrorOccurred(instrumentFailureArgs.Exception, message);
                }
            }
            else
            {
                var message = "Undefined error";
                switch (instrumentFailureArgs.Failure)
                {
                    case Failure.ConnectionFailUnknownReason:
                        message = Strings.X2Controller_base_unit_connect_fail;
                        break;
                }
                NotifyLocalErrorOccurred(instrumentFailureArgs.Exception, message);
            }
        }

        /// <summary>
        /// Uses Invoke, not BeginInvoke, so the caller waits until every InstrumentFailure handler
        /// has run on the dispatcher thread.
        /// </summary>
        private void OnInstrumentFailure(object sender, InstrumentFailureArgs instrumentFailureArgs)
        {
            if (InstrumentFailure == null)
            {
                return;
            }
            myDispatcher.Invoke(InstrumentFailure, sender, instrumentFailureArgs);
        }

        private void BuConnectionHandlerOnConnectionStateChanged(ConnectionState connectionState)
        {
            OnConnectionStateChanged(connectionState);
        }

        /// <summary>
        /// Forwarded asynchronously with the state as the only argument.
        /// </summary>
        private void OnConnectionStateChanged(ConnectionState connectionState)
        {
            if (ConnectionStateChanged == null)
            {
                return;
            }
            myDispatcher.BeginInvoke(ConnectionStateChanged, connectionState);
        }
        /// <summary>
        /// Receives the unit that is disconnecting and unhooks from it directly; removing a handler
        /// that was never added is harmless in C#. Probes are cleared and the incomplete
        /// measurement is dropped, so nothing from the old unit remains.
        /// </summary>
        private void buConnectionHandler_BuDisconnected(BaseUnit baseUnit)
        {
            listenToMeasurements = false;
            baseUnit.SensorConnected -= ConnectedBuSensorConnected;
            baseUnit.SensorDisconnected -= ConnectedBuSensorDisconnected;
            baseUnit.MeasurementReceived -= ConnectedBuOnMeasurementReceived;
            InstrumentStatus.InstrumentState = InstrumentStates.Disconnected;
            ProbeStatus.Clear();
            mySessionController?.RemoveLastIncompleteMeasurement();
            NotifyPropertyChanged("ProbeStatus");
        }
        /// <summary>
        /// The connection type is not used; every successful connection runs InitBaseUnit through
        /// DoWork.
        /// </summary>
        private void buConnectionHandler_BuConnected(ConnectionType connectionType)
        {
            DoWork(InitBaseUnit);
        }
        /// <summary>
        /// Accepts equal generations, plus base-unit generation 3 on this side's generation 4. For
        /// example (4,4) and (3,4) pass, while (4,3) and (5,4) fail.
        /// </summary>
        public static bool AreCompatiblePcInterfaceGenerations(int buGeneration, int rsViewGeneration)
        {
            if (buGeneration == rsViewGeneration)
            {
                return true;
            }
            if (buGeneration == 3 && rsViewGeneration == 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Setting the current value again does nothing, so PropertyChanged fires only on a real
        /// change.
        /// </summary>
        public ConnectionMode ConnectionMode
        {
            get { return buConnectionHandler.CurrentConnectionMode; }
            set
            {
                if (value == buConnectionHandler.CurrentConnectionMode)
                {
                    return;
                }
                buConnectionHandler.CurrentConnectionMode = value;
                NotifyPropertyChanged("ConnectionMode");
            }
        }
        private void InitBaseUnit()
        {
            // A base unit that reports no interface generation is treated as incompatible: it is
            // disconnected and left in the Disconnected state.
            if (!buConnectionHandler.ConnectedBu.Firmware.PcInterfaceGeneration.HasValue
                || !AreCompatiblePcInterfaceGenerations(
                    buConnectionHandler.ConnectedBu.Firmware.PcInterfaceGeneration.Value, PcInterfaceGeneration))
            {
                InstrumentStatus.InstrumentState = InstrumentStates.Disconnected;
                DisconnectBu();
                NotifyLocalErrorOccurred(new ApplicationException(), Strings.X2Controller_OnInitCompleted_Base_unit_not_compatible_with_X2_View);
                return;
            }

            try
            {
                // The icon is stored under "BaseUnit", which matches InstrumentStatus.Key, so
                // AddIcon sets the instrument icon rather than a probe icon.
                var bytes = buConnectionHandler.Connection.ReadFile("/icons/BaseUnit.png", null);
                AddIcon(bytes, "BaseUnit");

                // A zip of the meta files read from the base unit, kept as InstrumentInfo.
                InstrumentInfo = ReadZippedMetaFiles();

                // Any exception from here to listenToMeasurements drops the connection through the
                // handler and reports the generic connect failure.
                InstrumentStatus.Name = buConnectionHandler.ConnectedBu.Identity.Name;
                InstrumentStatus.InstrumentState = InstrumentStates.Connected;

                // Both display strings end with an en dash and the serial number.
                DisplayId = X2Constants.X2BaseUnitDisplayIdStart + " – " + buConnectionHandler.ConnectedBu.Identity.SerialNumber;
                DisplayName = InstrumentStatus.Name +" – " + buConnectionHandler.ConnectedBu.Identity.SerialNumber;

                OnInstrumentInitialized();
                listenToMeasurements = true;
            }
            catch (Exception ex)
            {
                buConnectionHandler.Disconnect();
                NotifyLocalErrorOccurred(ex, Strings.X2Controller_base_unit_connect_fail);
            }
        }

        /// <summary>
        /// Posted asynchronously with this controller as the argument.
        /// </summary>
        private void OnInstrumentInitialized()
        {
            if (InstrumentInitialized == null)
            {
                return;
            }
            myDispatcher.BeginInvoke(InstrumentInitialized, this);
        }
        /// <summary>
        /// Measurements are dropped while listenToMeasurements is false. Otherwise the sensor's
        /// icon and panel layout are ensured first, and then the parsed measurement is handed to
        /// the session controller.
        /// </summary>
        private void ConnectedBuOnMeasurementReceived(X2Sdk.Models.Measurement measurement)
        {
            if (!listenToMeasurements)
            {
                return;
            }
            UpdateIconAndPanelForMeasurement(measurement);
            mySessionController.AddMeasurement(MeasurementParserSdk.ParseMeasurementFromBaseUnit(measurement), true);
            // A measurement in progress carries the sensor's current reading; its first value is the live value.
            var live = measurement.State == MeasurementState.Progressed ? measurement.Items.FirstOrDefault(it => it.ScaledValue != null) : null;
            // Posted only when someone subscribes and a progressed measurement has an item with a
            // scaled value.
            if (live != null && LiveValueReceived != null)
            {
                myDispatcher.BeginInvoke(LiveValueReceived, new LiveValue(live.Name, live.ScaledValue.Value, live.ScaledValue.Unit));
            }
        }
        /// <summary>
        /// Shared by live and bulk handling. The session is checked first, so each sensor key costs
        /// at most one icon read and one panel-layout read. Icon failures are swallowed in
        /// GetAndAddIcon, but errors from GetPanelLayout propagate.
        /// </summary>
        private void UpdateIconAndPanelForMeasurement(X2Sdk.Models.Measurement measurement)
        {
            if (!mySessionController.Session.HasDetectorIcon(measurement.SensorKey))
            {
                GetAndAddIcon(measurement.SensorKey);
            }

            if (!mySessionController.Session.HasPanelLayout(measurement.SensorKey))
            {
                mySessionController.AddPanelLayout(MeasurementParserSdk.ParsePanelLayoutFromBaseUnit(buConnectionHandler.ConnectedBu.GetPanelLayout(measurement.SensorKey)));
            }
        }
        /// <summary>
        /// Calls from other threads are re-run synchronously on the dispatcher, so the rest of the
        /// method always runs there. Sensor event handlers are removed even when no probe with that
        /// key exists, and in that case the method stops before the listen flag and session are
        /// touched.
        /// </summary>
        private void ConnectedBuSensorDisconnected(Sensor sensor)
        {
            if (myDispatcher != null && !myDispatcher.CheckAccess())
            {
                myDispatcher.Invoke(() => ConnectedBuSensorDisconnected(sensor));
                return;
            }

            sensor.PropertyChanged -= SensorPropertyChanged;
            if (sensor is SurveySensor surveySensor)
            {
                surveySensor.SurveyModeChanged -= SurveySensorOnSurveyModeChanged;
                surveySensor.SurveyScaleChanged -= SurveySensorOnSurveyScaleChanged;
            }

            var probe = GetProbe(sensor.Key);
            if (probe == null)
            {
                return;
            }

            ProbeStatus.Remove(probe);
            NotifyPropertyChanged("ProbeStatus");
            // Live measurements stop once the base unit reports no sensor units left.
            if (ConnectedSensorUnits.Count == 0)
            {
                listenToMeasurements = false;
            }
            mySessionController?.RemoveLastIncompleteMeasurement();
        }
        /// <summary>
        /// The listen flag is set on the calling thread before marshalling. The probe list and icon
        /// are then updated on the dispatcher.
        /// </summary>
        private void ConnectedBuSensorConnected(Sensor sensor)
        {
            listenToMeasurements = true;

            if (myDispatcher != null && !myDispatcher.CheckAccess())
            {
                myDispatcher.Invoke(() => ConnectedBuSensorConnected(sensor));
                return;
            }

            var sensorKey = sensor.Key;
            var probe = GetProbe(sensorKey);

            sensor.PropertyChanged += SensorPropertyChanged;
            if (sensor is SurveySensor surveySensor)
            {
                surveySensor.SurveyModeChanged += SurveySensorOnSurveyModeChanged;
                surveySensor.SurveyScaleChanged += SurveySensorOnSurveyScaleChanged;
            }

            // A new probe gets its status and settings. An existing probe gets only its status,
            // because settings changes arrive through SensorPropertyChanged.
            if (probe == null)
            {
                probe = new ProbeStatus();
                probe.UpdateStatus(sensor);
                probe.UpdateSettings(ParseBuSensorSettings(sensor.Settings));
                ProbeStatus.Add(probe);
            }
            else
            {
                // Detector already added, update it with new data
                probe.UpdateStatus(sensor);
            }

            NotifyPropertyChanged("ProbeStatus");

            // Without a stored icon, one is read from the base unit and AddIcon assigns it to the
            // probe. With one, the stored bytes are decoded directly.
            if (!mySessionController.Session.HasDetectorIcon(sensorKey))
            {
                GetAndAddIcon(sensorKey);
            }
            else
            {
                probe.ProbeIcon =
                    Image.FromStream(new MemoryStream(mySessionController.Session.DetectorIcons[sensorKey].Icon));
            }
        }

        /// <summary>
        /// Without a dispatcher nothing is raised. Otherwise peak, level and saturation are copied
        /// into a DoseBarInfo and posted asynchronously.
        /// </summary>
        private void SurveySensorOnSurveyScaleChanged(SurveyScale surveyScale)
        {
            if (myDispatcher == null)
            {
                return;
            }
            var doseBar = new DoseBarInfo(surveyScale.Peak, surveyScale.Level, surveyScale.Saturated);

            if (DoseBarChanged != null)
            {
                myDispatcher.BeginInvoke(DoseBarChanged, new DoseBarChangedArgs(doseBar));
            }
        }

        /// <summary>
        /// The mode is cached before the dispatcher check, so IsSurveyMeasureOngoing stays current
        /// even when no event can be posted.
        /// </summary>
        private void SurveySensorOnSurveyModeChanged(SurveySensor.SurveyModeChangedArgs surveyModeChangedArgs)
        {
            var args = SurveyModeMappers.MapSurveyModeChangedArgs(surveyModeChangedArgs);
            latestSurveyMode = args.SurveyMode;
            if (myDispatcher == null)
            {
                return;
            }
            if (SurveyModeChanged != null)
            {
                myDispatcher.BeginInvoke(SurveyModeChanged, args);
            }
        }

        public bool IsLookingForConnections { get; set;}
        public InstrumentType InstrumentType => InstrumentType.X2;
        /// <summary>
        /// Null when no base unit is connected.
        /// </summary>
        public Dictionary<string, string> ConnectedSensorUnits => buConnectionHandler?.ConnectedBu?.UnitsKeyValue;
        /// <summary>
        /// The old controller's subscriptions and incomplete measurement are dropped first. The
        /// value is cast to the concrete SessionController, so any other ISessionController
        /// implementation ends up as null and nothing is subscribed.
        /// </summary>
        public ISessionController SessionController
        {
            get => mySessionController;
            set
            {
                // Need to unsubscribe when the controller changes
                if (mySessionController != null && buConnectionHandler.ConnectedBu != null)
                {
                    buConnectionHandler.ConnectedBu.SensorConnected -= ConnectedBuSensorConnected;
                    buConnectionHandler.ConnectedBu.SensorDisconnected -= ConnectedBuSensorDisconnected;
                    buConnectionHandler.ConnectedBu.MeasurementReceived -= ConnectedBuOnMeasurementReceived;
                }

                mySessionController?.RemoveLastIncompleteMeasurement();
                mySessionController = value as SessionController;
                // Without a connected base unit there is nothing to subscribe to yet; the
                // controller is bound again when a base unit is initialized.
                if (mySessionController == null || buConnectionHandler.ConnectedBu == null)
                {
                    return;
                }
                buConnectionHandler.ConnectedBu.SensorConnected += ConnectedBuSensorConnected;
                buConnectionHandler.ConnectedBu.SensorDisconnected += ConnectedBuSensorDisconnected;
                buConnectionHandler.ConnectedBu.MeasurementReceived += ConnectedBuOnMeasurementReceived;

                // Sensors already present on the base unit are replayed through the connect
                // handler so that ProbeStatus and the icons are rebuilt for the new controller.
                foreach (var sensor in buConnectionHandler.ConnectedBu.Sensors)
                {
                    ConnectedBuSensorConnected(sensor);
                }
            }
        }

        public void SetDateTime(DateTime dateTime)
        {
            // Not supported
        }

        public DateTime GetDateTime()
        {
            // DateTime.MinValue is returned because no time is read from the base unit.
            return DateTime.MinValue;
        }

        public static void UpdateMeasurementToLatestFormat(IMeasurement measurement)
        {
            // Not needed, this is for legacy data
        }

        /// <summary>
        /// Disconnects the base unit only when the status is Connected. Only the BuConnected and
        /// BuDisconnected subscriptions are removed here.
        /// </summary>
        public void Dispose()
        {
            if (InstrumentStatus.InstrumentState == InstrumentStates.Connected)
            {
                buConnectionHandler.ConnectedBu.Disconnect();
            }
            buConnectionHandler.BuConnected -= buConnectionHandler_BuConnected;
            buConnectionHandler.BuDisconnected -= buConnectionHandler_BuDisconnected;
        }
        public string DisplayId { get; private set; }
        public string DisplayName { get; private set; }
        public ReadOnlyCollection<string> BaseUnitNames => buConnectionHandler.BaseUnitNames;
        /// <summary>
        /// Pairs with ResetAfterImport, which attaches the live handler again. It mirrors what
        /// RetrieveMeasurements does around its own transfer.
        /// </summary>
        public void PrepareForImport()
        {
            buConnectionHandler.ConnectedBu.MeasurementReceived -= ConnectedBuOnMeasurementReceived;
            mySessionController.RemoveLastIncompleteMeasurement();
        }
        public void ResetAfterImport()
        {
            buConnectionHandler.ConnectedBu.MeasurementReceived += ConnectedBuOnMeasurementReceived;
        }
        /// <summary>
        /// Replaces the handler's list with the one given.
        /// </summary>
        public void UpdateReservedAddresses(List<string> reservedAddresses)
        {
            buConnectionHandler.ReservedAddresses = reservedAddresses;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously on whatever thread changed the state.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Does nothing without a connection. The icon path is built from the sensor key, and any
        /// read or decode failure is ignored, so the caller carries on without an icon.
        /// </summary>
        private void GetAndAddIcon(string sensorKey)
        {
            if (buConnectionHandler.Connection == null)
            {
                return;
            }
            try
            {
                var bytes = buConnectionHandler.Connection.ReadFile($"/icons/{sensorKey}.png", null);
                AddIcon(bytes, sensorKey);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the first probe whose key matches by ordinal, case-sensitive string.Equals, or
        /// null when none matches.
        /// </summary>
        private ProbeStatus GetProbe(string sensorKey)
        {
            ProbeStatus probeStatus = null;
            foreach (var probe in ProbeStatus)
            {
                if (probe.Key.Equals(sensorKey))
                {
                    probeStatus = probe;
                    break;
                }
            }
            return probeStatus;
        }
        /// <summary>
        /// Reads and parses the apk meta file on every access and takes the first entry. It returns
        /// null with no base unit, in the Disconnected state, or when reading, parsing or indexing
        /// throws.
        /// </summary>
        public int? SensorInterfaceGeneration
        {
            get
            {
                if (buConnectionHandler.ConnectedBu == null)
                {
                    return null;
                }
                if (instrumentStatus.InstrumentState == InstrumentStates.Disconnected)
                {
                    return null;
                }
                var translator = new MetaInfoTranslator();
                Apk apk;
                try
                {
                    apk = translator
                        .ReadBytes(buConnectionHandler.Connection.ReadFile("/meta/BaseUnit/apk.xml",
                            null))
                        .Apks[0];
                }
                catch (Exception)
                {
                    return null;
                }
                return apk.InterfaceGeneration;
            }
        }

        /// <summary>
        /// Only "Settings" and "Status" changes are handled. Settings refreshes every probe with
        /// the sensor's key without raising PropertyChanged. Status updates the first matching
        /// probe and raises PropertyChanged for ProbeStatus.
        /// </summary>
        private void SensorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var sensor = sender as Sensor;
            if (sensor == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "Settings":
                    foreach (var probeStatus in ProbeStatus)
                    {
                        if (probeStatus.Key.Equals(sensor.Key))
                        {
                            probeStatus.UpdateSettings(ParseBuSensorSettings(sensor));
                        }
                    }
                    return;
                case "Status":
                {
                    var probeStatus = GetProbe(sensor.Key);
                    if (probeStatus == null)
                    {
                        return;
                    }
                    probeStatus.UpdateStatus(sensor);
                    NotifyPropertyChanged("ProbeStatus");
                }
                    break;
            }
        }

        /// <summary>
        /// Each meta file is stored under its own path. A failed read propagates to InitBaseUnit's
        /// catch. MemoryStream.ToArray still works after the stream is closed, so the archive's
        /// disposal does not affect the result.
        /// </summary>
        private byte[] ReadZippedMetaFiles()
        {
            using (var zipStream = new MemoryStream())
            {
                using (var archive = new Seldanor.View.Domain.Utilities.ZipArchive(zipStream))
                {
                    foreach (var filepath in X2Constants.MetaFilesForOnline)
                    {
                        var infoData = buConnectionHandler.Connection.ReadFile(filepath, null);
                        archive.AddFile(infoData, "application/xml", filepath);
                    }
                }
                return zipStream.ToArray();
            }
        }
        /// <summary>
        /// Base-unit icons go to the instrument status, together with the bundled light variant.
        /// Sensor icons go to matching probes, and the bytes are added to the session only if it
        /// does not already hold an icon for that key.
        /// </summary>
        private void AddIcon(byte[] bytes, string deviceKey)
        {
            lock (Mutex)
            {
                if (IsBaseunit(deviceKey))
                {
                    InstrumentStatus.InstrumentIcon = GetIcon(bytes);
                    InstrumentStatus.LightImageInstrumentIcon = Resources.ic_baseunit_light;
                }
                else
                {
                    SetSensorIcons(bytes, deviceKey);

                    if (!mySessionController.Session.HasDetectorIcon(deviceKey))
                    {
                        mySessionController.AddIcon(bytes, deviceKey);
                    }
                }
            }
        }
        private bool IsBaseunit(string deviceKey)
        {
            if (deviceKey == null)
            {
                return false;
            }

            return deviceKey.Equals(InstrumentStatus.Key);
        }
        /// <summary>
        /// Falls back to a blank 24x24 bitmap for null or empty bytes and for data that cannot be
        /// decoded; decode errors are only written to the console.
        /// </summary>
        private static Image GetIcon(byte[] bytes)
        {
            Image icon = new Bitmap(24, 24);
            if (bytes == null || bytes.Length == 0)
            {
                return icon;
            }
            try
            {
                // The MemoryStream is left undisposed because Image.FromStream needs its stream
                // for as long as the image lives.
                icon = Image.FromStream(new MemoryStream(bytes));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return icon;
        }
        /// <summary>
        /// Every probe with the key is updated. Null bytes fall back to the icon the session
        /// controller returns for that key.
        /// </summary>
        private void SetSensorIcons(byte[] bytes, string sensorKey)
        {
            foreach (var probe in ProbeStatus)
            {
                if (probe.Key.Equals(sensorKey))
                {
                    probe.ProbeIcon = bytes != null ? GetIcon(bytes) : mySessionController[sensorKey];
                }
            }
        }

        public bool CanUpdateFirmware => true;

        public event Action<LiveValue> LiveValueReceived;

        /// <summary>
        /// Collects the unscaled values of all session measurements and keys them by parameter key,
        /// taking the label from the first occurrence. If two measurements label key X differently,
        /// the earlier measurement's label wins. The result is null without a session controller.
        /// </summary>
        public Dictionary<string, string> ParameterKeyNames => mySessionController?.Session.Measurements
            .SelectMany(it => it.UnscaledValues).GroupBy(it => it.Key).ToDictionary(it => it.Key, it => it.First().Label);

        /// <summary>
        /// The sensor key is not used and unknown commands do nothing. "Record" starts or stops the
        /// survey according to the cached survey mode.
        /// </summary>
        public void PerformAction(string sensorKey, string command)
        {
            switch (command)
            {
                case "Store":
                    StoreMeasurement();
                    break;
                case "ZeroAdjust":
                    ZeroAdjust();
                    break;
                case "ZeroReset":
                    ZeroReset();
                    break;
                case "Record":
                    if (IsSurveyMeasureOngoing) StopSurvey(); else StartSurvey();
                    break;
            }
        }
    }
}
