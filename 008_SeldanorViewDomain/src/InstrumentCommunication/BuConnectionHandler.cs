/*
 * Keeps one base unit connection alive. SearchBaseUnits asks the SDK transport for units and drops
 * reserved addresses; if nothing is connected, it hands the unit named PreferredBaseUnitName to
 * ConnectBu. ConnectBu records the unit, its address and its connection type, updates the shared
 * InstrumentStatus and subscribes to the unit's Disconnected event. When that event fires,
 * ConnectedBuOnDisconnected clears the connection; while a preferred name is still set, it reports
 * a lost connection and starts a new search, which closes the loop. CurrentConnectionState drives
 * Busy, which keeps a search from starting while the handler is scanning or connecting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Seldanor.View.Domain.Utilities;
using X2Sdk.Connections;
using X2Sdk.Devices;
using X2Sdk.Interfaces;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    /// <summary>
    /// Searches for base units through the SDK, connects one and watches its connection. A unit
    /// lost while it is the preferred one is searched for and connected again.
    /// </summary>
    public sealed class BuConnectionHandler : ThreadHandler, IBuConnectionHandler
    {
        private readonly BaseUnitTransport transport = new BaseUnitTransport();
        private readonly InstrumentStatus instrumentStatus;
        /// <summary>
        /// Each search replaces this collection as a whole rather than changing it in place. It
        /// starts empty, so BaseUnitNames and ConnectBu work before the first search.
        /// </summary>
        private ReadOnlyCollection<IDiscoveredBaseUnit> discovered = new List<IDiscoveredBaseUnit>().AsReadOnly();
        private ConnectionState currentConnectionState = ConnectionState.Inactive;
        private ConnectionMode currentConnectionMode;

        public BuConnectionHandler(DomainDispatcher dispatcher, ConnectionMode initialConnectionMode,
            InstrumentStatus instrumentStatus, List<string> reservedAddresses, IInstrumentController instrumentController)
        {
            currentConnectionMode = initialConnectionMode;
            this.instrumentStatus = instrumentStatus;
            // A null list becomes an empty one, so the search filter can call Contains without a
            // check.
            ReservedAddresses = reservedAddresses ?? new List<string>();
        }

        public event Action<ConnectionState> ConnectionStateChanged;
        public event EventHandler<InstrumentFailureArgs> ConnectionFailed;
        public event Action<ConnectionType> BuConnected;
        public event Action<BaseUnit> BuDisconnected;
        public event EventHandler CapabilityChanged;
        public event EventHandler BaseunitsChanged;

        public BaseUnit ConnectedBu { get; private set; }
        public ISdkConnection Connection => ConnectedBu?.Connection;
        public string PreferredBaseUnitName { get; set; } = string.Empty;
        /// <summary>Addresses of units other instruments use; a search leaves them out.</summary>
        public List<string> ReservedAddresses { get; set; }
        public string ConnectionAddress { get; private set; }
        public ConnectionType CurrentConnectionType { get; private set; } = ConnectionType.None;
        /// <summary>
        /// Every read builds a fresh copy of the names from the current discovered snapshot.
        /// </summary>
        public ReadOnlyCollection<string> BaseUnitNames => discovered.Select(it => it.Name).ToList().AsReadOnly();

        public ConnectionMode CurrentConnectionMode
        {
            get => currentConnectionMode;
            set
            {
                // CapabilityChanged is raised on every set, even when the mode stays the same,
                // because the mode decides the connection type of the next connect.
                currentConnectionMode = value;
                CapabilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ConnectionState CurrentConnectionState
        {
            get => currentConnectionState;
            private set
            {
                // Only a real change raises events. ConnectionStateChanged fires before
                // CapabilityChanged, so listeners of the latter already see the new state through
                // Busy and IsScanning.
                if (currentConnectionState == value)
                {
                    return;
                }
                currentConnectionState = value;
                ConnectionStateChanged?.Invoke(value);
                CapabilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsScanning => CurrentConnectionState == ConnectionState.Scanning;
        public bool Busy => IsScanning || CurrentConnectionState == ConnectionState.Connecting;
        public bool IsCapableToSearch => !Busy;
        public bool HasActiveConnectionMode => true;
        public bool BtConnecting => CurrentConnectionState == ConnectionState.Connecting && ConnectionTypeOfMode == ConnectionType.Bluetooth;
        public bool BtConnected => ConnectedBu != null && CurrentConnectionType == ConnectionType.Bluetooth;
        /// <summary>
        /// True while no unit is connected but a preferred name is kept. ConnectBu sets that name
        /// on success, and TerminateConnectionHandling clears it.
        /// </summary>
        public bool ReconnectionPlannedOrActive => ConnectedBu == null && !string.IsNullOrEmpty(PreferredBaseUnitName);
        public bool ReconnectionActive => ReconnectionPlannedOrActive && IsScanning;

        /// <summary>
        /// Every mode other than Ethernet maps to Bluetooth, so Usb never comes from here.
        /// </summary>
        private ConnectionType ConnectionTypeOfMode =>
            CurrentConnectionMode == ConnectionMode.Ethernet ? ConnectionType.Ethernet : ConnectionType.Bluetooth;

        /// <summary>Starts looking for base units; the preferred one is connected when found.</summary>
        public void InitHandler()
        {
            SearchBaseUnits();
        }

        public void SearchBaseUnits()
        {
            // A call made while scanning or connecting is ignored, not queued.
            if (Busy)
            {
                return;
            }
            // The state is set before the work starts, so a second call made meanwhile already
            // sees Busy.
            CurrentConnectionState = ConnectionState.Scanning;
            DoWork(() =>
            {
                try
                {
                    discovered = transport.Search().Where(it => !ReservedAddresses.Contains(it.Address)).ToList().AsReadOnly();
                }
                finally
                {
                    // This runs even when Search throws, so the state never stays at Scanning; the
                    // exception then skips the event and the auto-connect below.
                    CurrentConnectionState = ConnectedBu != null ? ConnectionState.Connected : ConnectionState.Inactive;
                }
                BaseunitsChanged?.Invoke(this, EventArgs.Empty);
                var preferred = discovered.FirstOrDefault(it => it.Name == PreferredBaseUnitName);
                // The preferred unit is connected only when nothing is connected already.
                if (ConnectedBu == null && preferred != null)
                {
                    ConnectBu(preferred.Name, preferred.Address);
                }
            });
        }

        public void ConnectBu(string name, string address)
        {
            // The type is taken from the mode before connecting, so a mode change during the
            // attempt does not alter the type that is reported or recorded.
            var connectionType = ConnectionTypeOfMode;
            CurrentConnectionState = ConnectionState.Connecting;
            instrumentStatus.InstrumentState = InstrumentStates.Connecting;
            try
            {
                // A matching address wins, and the name is used only when no address is given.
                // With no match in the last search, the transport connects straight to the
                // address.
                var unit = discovered.FirstOrDefault(it => it.Address == address || (address == null && it.Name == name));
                ConnectedBu = unit != null ? unit.Connect() : transport.Connect(address);
            }
            catch (Exception e)
            {
                // On failure, the preferred name and the earlier connection data are left as they
                // were.
                instrumentStatus.InstrumentState = InstrumentStates.Disconnected;
                CurrentConnectionState = ConnectionState.Inactive;
                ConnectionFailed?.Invoke(this, new InstrumentFailureArgs
                {
                    Failure = Failure.ConnectionFailUnknownReason,
                    ConnectionType = connectionType,
                    Exception = e,
                    InstrumentName = name,
                    ConnectionAddress = address
                });
                return;
            }
            // Remembering the name makes a later drop count as lost, which starts a new search for
            // this unit.
            PreferredBaseUnitName = ConnectedBu.Name;
            ConnectionAddress = ConnectedBu.Address;
            CurrentConnectionType = connectionType;
            instrumentStatus.ConnectionType = connectionType;
            // The handler is subscribed before BuConnected tells listeners about the connection.
            ConnectedBu.Disconnected += ConnectedBuOnDisconnected;
            CurrentConnectionState = ConnectionState.Connected;
            BuConnected?.Invoke(connectionType);
        }

        public void Disconnect()
        {
            // This only asks the unit to disconnect; the cleanup happens in
            // ConnectedBuOnDisconnected once the unit raises Disconnected. If the preferred name
            // is still set, that drop is handled as a lost connection.
            ConnectedBu?.Disconnect();
        }

        public void Cancel()
        {
            if (IsScanning)
            {
                CurrentConnectionState = ConnectionState.Inactive;
            }
        }

        public void TerminateConnectionHandling()
        {
            Cancel();
            // The preferred name is cleared before disconnecting, so the resulting drop is neither
            // reported as lost nor followed by a new search.
            PreferredBaseUnitName = string.Empty;
            Disconnect();
        }

        /// <summary>
        /// A unit that drops while it is still the preferred one (not disconnected by the user) is a
        /// lost connection: it is reported and searched for again.
        /// </summary>
        private void ConnectedBuOnDisconnected(BaseUnit baseUnit)
        {
            // Unsubscribing first keeps this handler from running twice for the same unit.
            baseUnit.Disconnected -= ConnectedBuOnDisconnected;
            // ConnectedBu is cleared before ReconnectionPlannedOrActive is read, because that
            // property needs ConnectedBu to be null.
            ConnectedBu = null;
            // The type is saved before it is reset so the failure report can still name it.
            // ConnectionAddress is not cleared, so the report carries the old address.
            var connectionType = CurrentConnectionType;
            CurrentConnectionType = ConnectionType.None;
            instrumentStatus.ConnectionType = ConnectionType.None;
            CurrentConnectionState = ConnectionState.Inactive;
            BuDisconnected?.Invoke(baseUnit);
            if (ReconnectionPlannedOrActive)
            {
                ConnectionFailed?.Invoke(this, new InstrumentFailureArgs
                {
                    Failure = Failure.ConnectionLost,
                    ConnectionType = connectionType,
                    WasConnected = true,
                    Exception = new System.IO.IOException("The connection to " + baseUnit.Name + " was lost."),
                    InstrumentName = baseUnit.Name,
                    ConnectionAddress = ConnectionAddress
                });
                // The new search connects the preferred unit again when it appears in the results.
                // If the handler is busy at this point, the call does nothing.
                SearchBaseUnits();
            }
        }
    }
}
