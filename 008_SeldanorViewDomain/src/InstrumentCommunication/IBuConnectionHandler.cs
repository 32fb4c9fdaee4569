/*
 * Declares what the view layer can use to handle a base-unit connection: read-only status flags
 * and connection details, events that report state changes, search progress and failures, and
 * commands to connect, cancel and end handling, plus the mode and state enums these members use.
 */
using System;
using System.Collections.ObjectModel;
using X2Sdk.Devices;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    /// <summary>
    /// Interface for BaseUnit connection handling.
    /// </summary>
    public interface IBuConnectionHandler
    {
        bool BtConnecting { get; }
        bool BtConnected { get; }
        bool HasActiveConnectionMode { get; }
        bool IsCapableToSearch { get; }      // Search for a BU. Eg. not possible in data manager page.
        bool IsScanning { get; }
        bool ReconnectionPlannedOrActive { get; }
        bool ReconnectionActive { get; }
        /// <summary>
        /// Typed as the ConnectionState enum below, the same type that ConnectionStateChanged
        /// passes to its handlers.
        /// </summary>
        ConnectionState CurrentConnectionState { get; }
        ReadOnlyCollection<string> BaseUnitNames { get; }
        ConnectionType CurrentConnectionType { get; }
        string ConnectionAddress { get; }
        bool Busy { get; }

        event Action<ConnectionState> ConnectionStateChanged;
        event EventHandler<InstrumentFailureArgs> ConnectionFailed;
        event Action<ConnectionType> BuConnected;
        event Action<BaseUnit> BuDisconnected;
        event EventHandler CapabilityChanged;
        event EventHandler BaseunitsChanged;

        void ConnectBu(string name, string address);
        event Action<int> ProgressChanged; // search bu
        event Action TaskCompleted; // search bu
        event Action<Exception, string> ErrorOccurred;
        
        void Cancel();
        void TerminateConnectionHandling();
    }

    public enum ConnectionMode
    {
        Normal,
        Ethernet
    }

    public enum ConnectionState
    {
        /// <summary>
        /// Being first with value 0, Inactive is what an unassigned ConnectionState field holds.
        /// </summary>
        Inactive,
        Scanning,
        Connecting,
        Connected,
        Standby,
        Undefined
    }
}
