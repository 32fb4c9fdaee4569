/*
 * Declares what the rest of the program asks of one instrument: finding and connecting its base
 * unit, its status and sensors, live survey values, measurements and stored sessions, settings,
 * firmware updates, logs and its clock. Progress, completion, errors and connection failures reach
 * callers through events, and InstrumentFailure carries failures as InstrumentFailureArgs. Being
 * INotifyPropertyChanged lets bound views follow the status properties, and being IDisposable puts
 * disposal on whoever holds the controller. Several members have the same names and shapes as
 * BuConnectionHandler's, such as BaseunitsChanged, ConnectionStateChanged, BaseUnitNames and
 * ConnectBu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    /// <summary>
    /// Controls one instrument (a base unit and its sensors): connecting, its status, measurements,
    /// settings, stored sessions, firmware and logs.
    /// </summary>
    public interface IInstrumentController : INotifyPropertyChanged, IDisposable
    {
        event Action<int> ProgressChanged;
        event Action TaskCompleted;
        event Action<Exception, string> ErrorOccurred;
        event Action<string> LocalErrorOccurred;
        /// <summary>
        /// The arguments carry the failure kind, connection type, exception, instrument name and
        /// address; FailureStrings turns the kind into text.
        /// </summary>
        event EventHandler<InstrumentFailureArgs> InstrumentFailure;
        event EventHandler CapabilityChanged;
        event EventHandler BaseunitsChanged;
        event Action<IInstrumentController> InstrumentInitialized;
        event Action<ConnectionState> ConnectionStateChanged;
        event Action<IInstrumentController> TimeNeedsToBeSynchronize;
        event Action<SurveyModeChangedArgs> SurveyModeChanged;
        event Action<DoseBarChangedArgs> DoseBarChanged;
        event Action<LiveValue> LiveValueReceived;

        InstrumentStatus InstrumentStatus { get; }
        string PreferredBaseUnitName { get; set; }
        ObservableCollection<ProbeStatus> ProbeStatus { get; }
        byte[] InstrumentInfo { get; }
        int PcInterfaceGeneration { get; }
        /// <summary>
        /// Nullable, unlike PcInterfaceGeneration, so this value can be absent.
        /// </summary>
        int? SensorInterfaceGeneration { get; }
        BuFirmware InstrumentFirmware { get; }
        Identity InstrumentIdentity { get; }
        Identity LastIdentity { get; }
        string DisplayId { get; }
        string DisplayName { get; }
        InstrumentType InstrumentType { get; }
        ISessionController SessionController { get; set; }
        Dictionary<string, string> ConnectedSensorUnits { get; }
        /// <summary>The keys and names of the values the instrument measures.</summary>
        Dictionary<string, string> ParameterKeyNames { get; }
        ReadOnlyCollection<string> BaseUnitNames { get; }
        ConnectionMode ConnectionMode { get; set; }
        bool HasActiveConnectionMode { get; }
        bool IsCapableToSearch { get; }
        bool IsLookingForConnections { get; set; }
        string ConnectionAddress { get; }
        bool IsConnectedToSurvey { get; }
        bool IsSurveyMeasureOngoing { get; }
        SurveyMode CurrentSurveyMode { get; }
        int RemainingWaitTimeForOngoingData { get; }
        bool CanUpdateFirmware { get; }

        void StartInit();
        void SearchBaseUnits();
        /// <summary>
        /// Has the same signature as BuConnectionHandler.ConnectBu, where a given address is
        /// preferred over the name.
        /// </summary>
        void ConnectBu(string name, string address);
        void DisconnectBu();
        void UpdateReservedAddresses(List<string> reservedAddresses);
        ProbeSettings GetProbeSettings();
        void SetProbeSettings(ProbeSettings probeSettings);
        /// <summary>Performs a sensor's action (see ProbeStatus.Actions) by its key.</summary>
        void PerformAction(string sensorKey, string command);
        void StoreMeasurement();
        void StartSurvey();
        void StopSurvey();
        void ZeroAdjust();
        void ZeroReset();
        ReadOnlyCollection<KeyValuePair<string, DateTime>> GetSessionList();
        SimpleSession GetSession(string sessionId);
        void PrepareForImport();
        void ResetAfterImport();
        void RetrieveMeasurements(List<MeasurementIdentifyer> selectedMeasurements);
        void UpdateFirmwareVersion(FileStream fileStream);
        /// <summary>
        /// Returns an UpdateCheck, the type whose Deserialize reads the base unit's XML answer.
        /// </summary>
        UpdateCheck UpdatePossible();
        byte[] GetInstrumentLogsAsZip();
        void SetDateTime(DateTime dateTime);
        DateTime GetDateTime();
    }
}
