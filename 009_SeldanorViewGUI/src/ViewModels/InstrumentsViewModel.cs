/*
 * Keeps the drop-down's list of found base units in step with the connections handler, copying
 * each new list on the UI thread. SelectInstrument either starts a fresh search on every
 * instrument controller or asks the session view model to connect the named unit. The current
 * instrument controller can be swapped at any time. The setter moves the PropertyChanged
 * subscription, so the connected-name and disconnect texts are re-raised whenever that controller
 * changes. Dispose detaches from the handler and clears the controller, which also unsubscribes
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Seldanor.View.Domain;
using Seldanor.View.Domain.Device;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.GUI.Utilities;
using Settings = Seldanor.View.GUI.Properties.Settings;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// The base units of the connection drop-down: those found by the search, searching again,
    /// connecting one to the session and disconnecting the session's instrument.
    /// </summary>
    public sealed class InstrumentsViewModel : ViewModelBase, IDisposable
    {
        private const string searchCommand = "Search";
        private readonly IDomain domain;
        private readonly SessionViewModel sessionViewModel;
        private IInstrumentController myInstrumentController;

        public InstrumentsViewModel(IDomain domain, SessionViewModel sessionViewModel, IInstrumentController instrumentController)
        {
            this.domain = domain;
            this.sessionViewModel = sessionViewModel;
            AvailableInstruments = new ObservableCollection<AvailableInstrumentItem>(domain.ConnectionsHandler.AvailableInstruments);
            domain.ConnectionsHandler.AvailableInstrumentsChanged += ConnectionsHandlerOnAvailableInstrumentsChanged;
            SelectInstrument = new RelayCommand(SelectInstrumentExecuted);
            // Disconnect is enabled only while a controller is set and ConnectionHelper reports it
            // connected; WPF asks this again whenever it requeries commands.
            Disconnect = new RelayCommand(o => InstrumentController.DisconnectBu(), o => InstrumentController != null && ConnectionHelper.IsConnected(InstrumentController));
            InstrumentController = instrumentController;
        }

        public ObservableCollection<AvailableInstrumentItem> AvailableInstruments { get; }

        /// <summary>
        /// "Search" searches for base units again; any other parameter names the base unit to connect.
        /// </summary>
        public ICommand SelectInstrument { get; }

        public ICommand Disconnect { get; }

        public IInstrumentController InstrumentController
        {
            get => myInstrumentController;
            set
            {
                // The old controller is detached first, so a replaced one no longer triggers
                // refreshes here.
                if (myInstrumentController != null)
                    myInstrumentController.PropertyChanged -= InstrumentControllerOnPropertyChanged;
                myInstrumentController = value;
                if (myInstrumentController != null)
                    myInstrumentController.PropertyChanged += InstrumentControllerOnPropertyChanged;
                OnPropertyChanged(nameof(InstrumentController));
                // Both texts depend on the controller, so they are re-raised on every assignment,
                // including null.
                OnInstrumentChanged();
            }
        }

        /// <summary>
        /// The unit's display name is shown only while it is connected; otherwise the prompt to
        /// connect is shown.
        /// </summary>
        public string ConnectedInstrumentName =>
            InstrumentController != null && ConnectionHelper.IsConnected(InstrumentController) ? InstrumentController.DisplayName : "Connect a base unit";

        public string DisconnectText => InstrumentController == null ? "No base unit" : "Disconnect " + InstrumentController.DisplayName;

        public string SearchText => "Search for base units";

        public string TestIndicator => Settings.Default.TestMode ? "[Test]" : null;

        private void SelectInstrumentExecuted(object parameter)
        {
            var name = parameter as string;
            // A null, empty or non-string parameter does nothing.
            if (string.IsNullOrEmpty(name))
                return;

            if (name == searchCommand)
            {
                // Every controller searches, not only the current one.
                foreach (var instrument in domain.ConnectionsHandler.EveryInstrumentController)
                    instrument.SearchBaseUnits();
                return;
            }

            // Names picked from the list are always connected over Bluetooth.
            sessionViewModel.ConnectInstrument(name, ConnectionType.Bluetooth);
        }

        private void ConnectionsHandlerOnAvailableInstrumentsChanged(List<AvailableInstrumentItem> instruments)
        {
            var dispatcher = Application.Current.Dispatcher;
            // The event may be raised off the UI thread. In that case the same call is queued to
            // the dispatcher and runs again there, because the bound ObservableCollection must be
            // changed on the dispatcher's thread.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(() => ConnectionsHandlerOnAvailableInstrumentsChanged(instruments)));
                return;
            }

            // The list is replaced whole: it is cleared, then refilled in the handler's order.
            AvailableInstruments.Clear();
            foreach (var instrument in instruments)
                AvailableInstruments.Add(instrument);
            OnInstrumentChanged();
        }

        private void InstrumentControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnInstrumentChanged();
        }

        private void OnInstrumentChanged()
        {
            OnPropertyChanged(nameof(ConnectedInstrumentName));
            OnPropertyChanged(nameof(DisconnectText));
        }

        public void Dispose()
        {
            domain.ConnectionsHandler.AvailableInstrumentsChanged -= ConnectionsHandlerOnAvailableInstrumentsChanged;
            InstrumentController = null;
        }
    }
}
