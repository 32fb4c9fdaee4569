/*
 * Assembles the viewer's domain objects: a SessionsHandler whose session factory and instrument
 * list both go through the ConnectionsHandler, and a SessionFileIO. It follows the active session
 * and raises PropertyChanged for the properties derived from it. That means when the active
 * session changes, and when that session's instrument changes. Dispose disconnects every session's
 * spreadsheet export before disposing the connections.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using Seldanor.View.Domain.Data;
using Seldanor.View.Domain.Device;
using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.FileIO;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;

namespace Seldanor.View.Domain
{
    /// <summary>
    /// The viewer's domain: its sessions, instruments, files and the spreadsheet export.
    /// </summary>
    public interface IDomain : INotifyPropertyChanged, IDisposable
    {
        ISessionsHandler SessionsHandler { get; }
        IConnectionsHandler ConnectionsHandler { get; }
        IFileIO FileIO { get; }
        /// <summary>The active session.</summary>
        ISessionController SessionController { get; }
        /// <summary>The active session's instrument.</summary>
        IInstrumentController InstrumentController { get; }
        /// <summary>The active session's spreadsheet export.</summary>
        ISpreadsheetController SpreadsheetController { get; }
        void OpenLogFile();
        void TestLogging();
        void CrashInDomain();
    }

    public sealed class SelvoDorDomain : IDomain
    {
        private readonly ConnectionsHandler connectionsHandler;
        /// <summary>
        /// The session whose PropertyChanged this class is subscribed to. It is kept so it can be
        /// unsubscribed when another session becomes active.
        /// </summary>
        private ISessionController observedSession;

        /// <param name="dispatcher">The window's dispatcher; events reach the window on it.</param>
        /// <param name="settings">The program's settings; "ConnectionMode" chooses Bluetooth or Ethernet.</param>
        /// <param name="fileFormatGeneration">The session file version the program writes; the window hands it to FileIO.ExportSession.</param>
        public SelvoDorDomain(Dispatcher dispatcher, SettingsBase settings, int fileFormatGeneration)
        {
            var domainDispatcher = new DomainDispatcher(dispatcher);
            // Both lambdas use the connectionsHandler field, which is only assigned below. They
            // must not run before that, and they are only invoked when sessions are created or
            // instruments listed. ConnectionsHandler in turn needs sessionsHandler, which fixes
            // this order.
            var sessionsHandler = new SessionsHandler(
                () => new SessionController(domainDispatcher, new SpreadsheetController(),
                    (sessionController, name, type) => connectionsHandler.ConnectInstrument(sessionController, name, type)),
                () => connectionsHandler.EveryInstrumentController);
            SessionsHandler = sessionsHandler;
            connectionsHandler = new ConnectionsHandler(dispatcher, settings, sessionsHandler);
            // The subscription is made before StartInit, so active-session changes from the start
            // of initialization already reach the window.
            SessionsHandler.ActiveSessionChanged += OnActiveSessionChanged;
            connectionsHandler.StartInit();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ISessionsHandler SessionsHandler { get; }
        public IConnectionsHandler ConnectionsHandler => connectionsHandler;
        public IFileIO FileIO { get; } = new SessionFileIO();
        /// <summary>
        /// This and the next two properties are computed on each read and are null while no session
        /// is active.
        /// </summary>
        public ISessionController SessionController => SessionsHandler.ActiveSession;
        public IInstrumentController InstrumentController => SessionController?.InstrumentController;
        public ISpreadsheetController SpreadsheetController => SessionController?.SpreadsheetController;

        public void OpenLogFile()
        {
            if (RsVLogger.LogfileExists)
            {
                Process.Start(RsVLogger.LogFilePath);
            }
        }

        public void TestLogging()
        {
            RsVLogger.Log("Test of the log", new InvalidOperationException("Test exception"));
        }

        public void CrashInDomain()
        {
            // Always throws.
            throw new InvalidOperationException("Crash in the domain (test)");
        }

        public void Dispose()
        {
            // The list is copied before it is walked, and every spreadsheet is disconnected before
            // the connections are disposed.
            foreach (var sessionController in SessionsHandler.AllSessionControllers.ToList())
            {
                sessionController.SpreadsheetController?.Disconnect();
            }
            connectionsHandler.Dispose();
        }

        private void OnActiveSessionChanged(ISessionController[] sessionControllers)
        {
            if (observedSession != null)
            {
                // The old session is unsubscribed so its later changes no longer reach the window.
                observedSession.PropertyChanged -= OnActiveSessionPropertyChanged;
            }
            // Index 1 holds the new active session, which may be null.
            observedSession = sessionControllers[1];
            if (observedSession != null)
            {
                observedSession.PropertyChanged += OnActiveSessionPropertyChanged;
            }
            // All three derived properties depend on the active session, so each is announced.
            OnPropertyChanged(nameof(SessionController));
            OnPropertyChanged(nameof(InstrumentController));
            OnPropertyChanged(nameof(SpreadsheetController));
        }

        private void OnActiveSessionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Of the active session's changes, only its instrument is forwarded, as
            // InstrumentController.
            if (e.PropertyName == nameof(ISessionController.InstrumentController))
            {
                OnPropertyChanged(nameof(InstrumentController));
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
