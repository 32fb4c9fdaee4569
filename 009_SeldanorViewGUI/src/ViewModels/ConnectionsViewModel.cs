/*
 * Mirrors the session's current instrument controller for the connection view: its probes as
 * ProbeStatus, one ActionsViewModel per probe key, and the latest live value as text. When the
 * session view model reports a new InstrumentController, the setter moves four event handlers from
 * the old controller to the new one and resyncs both collections. Later ProbeStatus changes on the
 * controller resync them again. Controller errors are logged and shown, and a successful connect
 * can close a matching error window. ExcelIsConnectable is re-announced whenever measurements or
 * the controller change, and Dispose unhooks everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.Language;

namespace Seldanor.View.GUI.ViewModels
{
    [NeedsRefactoring("Part of class can be factored into abstract class UpdateMetaData")]
    public sealed class ConnectionsViewModel : ThreadHandler, INotifyPropertyChanged, IDisposable
    {
        public Guid Id = Guid.NewGuid();
        private readonly SessionViewModel sessionViewModel;

        private string liveValue = string.Empty;

        private IInstrumentController myInstrumentController;

        private bool isLiveValueActive;

        public ConnectionsViewModel(SessionViewModel sessionViewModel)
        {
            this.sessionViewModel = sessionViewModel;
            ActionVms = new ActionVmCollection();
            ProbeStatus = new ObservableCollection<ProbeStatus>();
            sessionViewModel.PropertyChanged += SessionViewModelOnPropertyChanged;
            sessionViewModel.MeasurementsChanged += SessionViewModelMeasurementsChanged;
            InstrumentController = sessionViewModel.InstrumentController;
            GoToSensorSettings = new RelayCommand(x => GoToSensorSettingsExecuted());
        }

        public string LiveValue
        {
            get { return liveValue; }
            set
            {
                liveValue = value;
                OnPropertyChanged("LiveValue");
                // Any value, even the empty string sent for a null live value, marks the live
                // value active; it is switched off only when the probe list becomes empty.
                IsLiveValueActive = true;
            }
        }

        public bool IsLiveValueActive
        {
            get { return isLiveValueActive; }
            set
            {
                // Skips the notification when the value is unchanged.
                if (value == isLiveValueActive) return;
                isLiveValueActive = value;
                OnPropertyChanged(nameof(IsLiveValueActive));
            }
        }

        public IInstrumentController InstrumentController
        {
            get { return myInstrumentController; }
            set
            {
                // Handlers come off the old controller before going on the new one, so
                // re-assigning the same controller never doubles them and a replaced controller
                // stops reaching this view model.
                if (myInstrumentController != null)
                {
                    myInstrumentController.InstrumentInitialized -= InstrumentControllerOnInstrumentInitialized;
                    myInstrumentController.LocalErrorOccurred -= InstrumentControllerOnLocalErrorOccurred;
                    myInstrumentController.LiveValueReceived -= InstrumentControllerOnLiveValueReceived;
                    myInstrumentController.PropertyChanged -= MyInstrumentControllerOnPropertyChanged;
                }
                myInstrumentController = value;
                if (myInstrumentController != null)
                {
                    myInstrumentController.InstrumentInitialized += InstrumentControllerOnInstrumentInitialized;
                    myInstrumentController.LocalErrorOccurred += InstrumentControllerOnLocalErrorOccurred;
                    myInstrumentController.LiveValueReceived += InstrumentControllerOnLiveValueReceived;
                    myInstrumentController.PropertyChanged += MyInstrumentControllerOnPropertyChanged;
                }
                // Also runs for null, which empties both collections.
                UpdateProbeStatusAndActionsVm();
                OnPropertyChanged("InstrumentController");
                OnPropertyChanged("ExcelIsConnectable");
            }
        }

        private void MyInstrumentControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ProbeStatus")
                return;

            UpdateProbeStatusAndActionsVm();
            // With no probes, or no controller (the ?. makes the comparison false), the live value
            // is marked inactive.
            if (InstrumentController?.ProbeStatus.Count > 0) return;
            IsLiveValueActive = false;
        }

        /// <summary>
        /// Syncs ActionVms with the controller's probes by key while keeping existing view models,
        /// then rebuilds ProbeStatus fully. Example: with view models for A and B and probes B and
        /// C, A is removed and C is added, B's instance is left untouched, and ProbeStatus becomes
        /// B, C.
        /// </summary>
        private void UpdateProbeStatusAndActionsVm()
        {
            if (InstrumentController == null)
            {
                ProbeStatus.Clear();
                ActionVms.Clear();
                return;
            }
            // remove old ones
            var allToRemove = new List<ActionsViewModel>(); 
            // Removals are gathered first because the collection cannot change while it is being
            // enumerated.
            foreach (var actionVm in ActionVms)
            {
                var found = InstrumentController.ProbeStatus?.FirstOrDefault(x => x.Key == actionVm.SensorKey);

                if (found == null) allToRemove.Add(actionVm);
            }
            foreach (var v in allToRemove)
            {
                ActionVms.Remove(v);
            }

            // add new ones
            foreach (var probeStatus in InstrumentController.ProbeStatus)
            {
                var found = ActionVms?.FirstOrDefault(x => x.SensorKey == probeStatus.Key);
                if (found == null)
                {
                    ActionVms.Add(new ActionsViewModel(this, probeStatus.Key));
                }
            }
            // update states
            ProbeStatus.Clear();
            // ProbeStatus is cleared and refilled in the controller's order, unlike ActionVms,
            // which changes only where keys differ.
            foreach (var probeStatus in InstrumentController.ProbeStatus)
            {
                ProbeStatus.Add(probeStatus);
            }
            OnPropertyChanged("ProbeStatus");
        }

        private void InstrumentControllerOnLiveValueReceived(LiveValue lValue)
        {
            // A null value becomes the empty string; either way the setter marks the value active.
            if (lValue == null)
            {
                LiveValue = string.Empty;  
            } else LiveValue = $"{lValue}";
        }

        public ActionVmCollection ActionVms { get; set; }

        public ObservableCollection<ProbeStatus> ProbeStatus { get; set; }

        public ICommand GoToSensorSettings { get;  }

        public ExcelViewModel VmExcel => sessionViewModel.VmExcel;

        public InstrumentsViewModel VmInstruments => sessionViewModel.VmInstruments;

        /// <summary>
        /// True when the session holds any measurement; otherwise true only while a controller is
        /// present.
        /// </summary>
        public bool ExcelIsConnectable
        {
            get
            {
                var measurement =  sessionViewModel.SessionController.Session.Measurements.FirstOrDefault();
                if (measurement != null) return true;
                return InstrumentController != null;
            }
        }

        /// <summary>
        /// Adding or removing measurements can flip ExcelIsConnectable, so it is re-announced.
        /// </summary>
        private void SessionViewModelMeasurementsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("ExcelIsConnectable");
        }

        private void SessionViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "InstrumentController")
            {
                return;
            }
            // The setter already announces InstrumentController and ExcelIsConnectable; VmExcel is
            // raised as well because it reads through sessionViewModel.
            InstrumentController = sessionViewModel.InstrumentController;
            OnPropertyChanged("VmExcel");
            OnPropertyChanged("InstrumentController");
            OnPropertyChanged("ExcelIsConnectable");
        }

        private static void GoToSensorSettingsExecuted()
        {
            DialogManager.ShowSettingsWindow(true);
        }

        private void InstrumentControllerOnInstrumentInitialized(IInstrumentController controller)
        {
            // The error list closes only on reaching Connected and only if the error shown is the
            // base unit connection failure, so other errors stay visible.
            if (InstrumentController.InstrumentStatus.InstrumentState == InstrumentStates.Connected)
            {
                if (ShouldCloseErrorMessageWhenConnected())
                    DialogManager.CloseErrorListWindow();
            }
        }

        private static bool ShouldCloseErrorMessageWhenConnected()
        {
            // Compares the trimmed current error text exactly with that localized message.
            return DialogManager.CurrentRsViewErrorText.Trim() == Strings.X2Controller_base_unit_connect_fail;
        }

        private void InstrumentControllerOnLocalErrorOccurred(string message)
        {
            RsVLogger.Log(message);
            // Logs first, then shows the error tagged with the controller's display id.
            DialogManager.ShowRsViewError(myInstrumentController.DisplayId, message, sessionViewModel, true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null or empty names are dropped, so no all-properties notification can be raised this
        /// way.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigning null detaches the four controller handlers and clears both collections.
        /// </summary>
        public void Dispose()
        {
            sessionViewModel.PropertyChanged -= SessionViewModelOnPropertyChanged;
            sessionViewModel.MeasurementsChanged -= SessionViewModelMeasurementsChanged;
            InstrumentController = null;
        }

        public class ActionVmCollection : ObservableCollection<ActionsViewModel>
        {
            /// <summary>
            /// Returns the first view model with that sensor key, or null when none matches.
            /// </summary>
            public ActionsViewModel this[string sensorKey]
            {
                get
                {
                    return this.FirstOrDefault(x => x.SensorKey == sensorKey);
                }
            }
        }
    }
}
