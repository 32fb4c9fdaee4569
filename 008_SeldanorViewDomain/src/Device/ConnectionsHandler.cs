using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Threading;
using Seldanor.View.Domain.Data;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.Domain.Device
{
    /// <summary>
    /// The instruments the viewer can connect to, their failures and what is available.
    /// </summary>
    public interface IConnectionsHandler
    {
        event Action<IInstrumentController> TimeNeedsToBeSynchronized;
        event Action<List<AvailableInstrumentItem>> AvailableInstrumentsChanged;
        event Action<InstrumentFailureArgs> InstrumentFailure;
        event EventHandler<InstrumentFailureArgs> ConnectionFailure;

        List<IInstrumentController> EveryInstrumentController { get; }
        List<AvailableInstrumentItem> AvailableInstruments { get; }
        bool IsConnected { get; }
    }

    /// <summary>A base unit found by a search, connected or not.</summary>
    public class AvailableInstrumentItem
    {
        public AvailableInstrumentItem(string name, bool isConnected, IInstrumentController instrumentController)
        {
            Name = name;
            IsConnected = isConnected;
            InstrumentController = instrumentController;
        }

        public string Name { get; }
        public bool IsConnected { get; }
        public IInstrumentController InstrumentController { get; }
    }

    public sealed class ConnectionsHandler : IConnectionsHandler, IDisposable
    {
        private readonly ISessionsHandler sessionsHandler;
        private readonly X2ControllerSDK x2Controller;
        private ISessionController sessionToConnect;

        /// <summary>
        /// Creates the X2 controller in the connection mode of the setting "ConnectionMode", if the
        /// settings have one.
        /// </summary>
        public ConnectionsHandler(Dispatcher dispatcher, SettingsBase settings, ISessionsHandler sessionsHandler)
        {
            this.sessionsHandler = sessionsHandler;
            var mode = settings?.Properties["ConnectionMode"] != null ? settings["ConnectionMode"] as string : null;
            x2Controller = new X2ControllerSDK(dispatcher, StringToConnectionModeConverter.ToMode(mode));
            x2Controller.InstrumentInitialized += OnInstrumentInitialized;
            x2Controller.BaseunitsChanged += (sender, args) => OnAvailableInstrumentsChanged();
            x2Controller.ConnectionStateChanged += state => OnAvailableInstrumentsChanged();
            x2Controller.TimeNeedsToBeSynchronize += it => TimeNeedsToBeSynchronized?.Invoke(it);
            x2Controller.InstrumentFailure += (sender, args) =>
            {
                if (args.WasConnected) InstrumentFailure?.Invoke(args); else ConnectionFailure?.Invoke(sender, args);
            };
            EveryInstrumentController = new List<IInstrumentController> { x2Controller };
        }

        public event Action<IInstrumentController> TimeNeedsToBeSynchronized;
        public event Action<List<AvailableInstrumentItem>> AvailableInstrumentsChanged;
        public event Action<InstrumentFailureArgs> InstrumentFailure;
        public event EventHandler<InstrumentFailureArgs> ConnectionFailure;

        public List<IInstrumentController> EveryInstrumentController { get; }

        public bool IsConnected => EveryInstrumentController.Any(ConnectionHelper.IsConnected);

        public List<AvailableInstrumentItem> AvailableInstruments =>
            x2Controller.BaseUnitNames.Select(name => new AvailableInstrumentItem(name,
                ConnectionHelper.IsConnectedTo(name, x2Controller), x2Controller)).ToList();

        /// <summary>Starts the search for base units.</summary>
        public void StartInit()
        {
            x2Controller.StartInit();
        }

        /// <summary>
        /// Connects the named base unit; once it is ready, its measurements go to the given session.
        /// </summary>
        public void ConnectInstrument(ISessionController sessionController, string name, ConnectionType connectionType)
        {
            // A unit that is already connected is not connected again, so no session waits for it.
            sessionToConnect = ConnectionHelper.IsConnectedTo(name, x2Controller) ? null : sessionController;
            x2Controller.ConnectionMode = connectionType == ConnectionType.Ethernet ? ConnectionMode.Ethernet : ConnectionMode.Normal;
            x2Controller.ConnectBu(name, null);
        }

        /// <summary>
        /// A ready instrument goes to the session that asked for it, else to the active session if
        /// that has no instrument and no measurements, else to a new session.
        /// </summary>
        private void OnInstrumentInitialized(IInstrumentController instrumentController)
        {
            var sessionController = sessionToConnect ?? instrumentController.SessionController;
            sessionToConnect = null;
            var active = sessionsHandler.ActiveSession;
            if (sessionController == null && active != null && active.InstrumentController == null && !active.Session.Measurements.Any())
            {
                sessionController = active;
            }
            if (sessionController == null || !sessionsHandler.AllSessionControllers.Contains(sessionController))
            {
                sessionsHandler.AddSessionController(instrumentController.DisplayName, instrumentController);
            }
            else
            {
                SessionsHandler.Bind(sessionController, instrumentController);
            }
            OnAvailableInstrumentsChanged();
        }

        private void OnAvailableInstrumentsChanged()
        {
            AvailableInstrumentsChanged?.Invoke(AvailableInstruments);
        }

        /// <summary>Disconnects the instruments, without searching for them again.</summary>
        public void Dispose()
        {
            x2Controller.PreferredBaseUnitName = string.Empty;
            x2Controller.Dispose();
        }
    }
}
