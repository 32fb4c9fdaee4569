/*
 * Coordinates one session tab by wiring a session controller to child view models for instruments,
 * Excel export, connections, measurements, measurement information and chart. It turns controller,
 * session and instrument events into bindable properties and UI actions. The constructor
 * subscribes to the controller, its session, the measurement collection and any current instrument
 * controller. A change of the controller's FileName refreshes the header, and a change of its
 * InstrumentController pushes the new controller into four child view models and moves the event
 * subscriptions. Progress, completion and error events from file import and from the instrument
 * controller share one set of handlers that drive ProgressManager.
 */
namespace Seldanor.View.GUI.ViewModels
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Media;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Seldanor.View.Domain;
    using Seldanor.View.Domain.ExcelConnection;
    using Seldanor.View.Domain.FileIO;
    using Seldanor.View.Domain.InstrumentCommunication;
    using Seldanor.View.Domain.Session;
    using Seldanor.View.Domain.Utilities;
    using Seldanor.View.GUI.Dialogs;
    using Seldanor.View.GUI.Helpers;
    using Seldanor.View.GUI.Properties;
    using Seldanor.View.GUI.Utilities;
    using Seldanor.View.GUI.Views.MeasurementView;
    using Seldanor.View.Language;

    using WinForms = System.Windows.Forms;

    public class SessionViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Pulse timer that turns IsMeasurementIncoming off again 500 ms after it was set on a
        /// session that is not the domain's current one.
        /// </summary>
        private readonly DispatcherTimer measurementIncomingTimer = new DispatcherTimer();
        /// <summary>
        /// Path given to ImportFile. TaskCompleted adds it to the recent files once and then clears
        /// it, so instrument tasks that complete later do not add it again.
        /// </summary>
        private string myOpenedFile;
        private readonly MainWindowViewModel myMainWindowVm;
        private string myHeader;
        /// <summary>
        /// The instrument controller whose progress, completion and error events are currently
        /// subscribed. It is kept so the handlers can be detached from it even after
        /// SessionController reports a different controller.
        /// </summary>
        private IInstrumentController myOldInstrumentController;
        private readonly IDomain myDomain;
        private bool myIsMeasurementIncoming;
        private bool myIsMeasurementInProgress;

        public event Action SelectAllMeasurements;
        public event EventHandler<NotifyCollectionChangedEventArgs> MeasurementsChanged;

        public SessionViewModel(MainWindowViewModel mainWindowViewModel, ISessionController sessionController, IDomain domain, System.Windows.Threading.Dispatcher dispatcher)
        {
            CloseTabCommand = new RelayCommand(CloseTab);
            myMainWindowVm = mainWindowViewModel;
            SessionController = sessionController;
            myDomain = domain;
            // Raising IsActive from this event keeps bindings on IsActive current when the active
            // session changes.
            myDomain.SessionsHandler.ActiveSessionChanged += SessionsHandlerActiveSessionChanged;
            VmInstruments = new InstrumentsViewModel(myDomain, this, InstrumentController);

            ExcelExportFormatSelectionHelper =
                new ExcelExportFormatSelectionHelper(
                    sessionController,
                    sessionController.SpreadsheetController,
                    sessionController.InstrumentController);

            VmExcel = new ExcelViewModel(domain, sessionController.SpreadsheetController, sessionController, ExcelExportFormatSelectionHelper);
            VmConnections = new ConnectionsViewModel(this);

            VmMeasurementView = new MeasurementsViewModel(sessionController, VmExcel, sessionController.InstrumentController);

            VmMeasurementInformation = new VmMeasurementInformation(sessionController);

            VmChart = new ChartViewModel(sessionController.SpreadsheetController, sessionController, dispatcher);

            SessionController.SessionDirtyChanged += SessionControllerOnSessionDirtyChanged;
            SessionController.MeasurementReceivedFromInstrument += SessionControllerOnMeasurementReceivedFromInstrument;
            // PropertyChanging and PropertyChanged on the session move the CollectionChanged
            // subscription from an outgoing Measurements collection to its replacement.
            SessionController.Session.PropertyChanging += SessionPropertyChanging;
            SessionController.Session.PropertyChanged += SessionPropertyChanged;
            SessionController.Session.Measurements.CollectionChanged += MeasurementsOnCollectionChanged;

            SessionController.IncompleteMeasurementRemovedAtDisconnect +=
                SessionControllerIncompleteMeasurementRemovedAtDisconnect;

            VmChart.PropertyChanged += VmChartOnPropertyChanged;
            VmChart.ChartUpdateFinished += VmChartOnChartUpdateFinished;

            if (InstrumentController != null)
            {
                // Besides subscribing, this stores the controller in myOldInstrumentController so
                // it can be unsubscribed later.
                SetupInstrumentController();
            }

            SessionController.PropertyChanged += SessionControllerOnPropertyChanged;

            // Refreshes the header, raises IsOnline and raises MeasurementsChanged with null args,
            // so listeners start from the controller's current state instead of waiting for the
            // first event.
            UpdateForMissedEvents();
        }

        private void VmChartOnChartUpdateFinished(object sender, EventArgs e)
        {
            View?.measurementViewPanel?.SetFocusToList();
        }

        private void VmChartOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the chart's Loading property is handled, and only once a view is attached.
            if (View == null || !e.PropertyName.Equals("Loading")) return;

            // The measurement information panel stays disabled while the chart is loading.
            View.measurementInformationPanel.IsEnabled = !VmChart.Loading;

            // Focus goes back to the measurement list only when no menu or instrument list is open
            // and no measurement is in progress.
            if (!myMainWindowVm.MenuOpened && !myMainWindowVm.InstrumentListOpened && !myIsMeasurementInProgress)
            {
                View.measurementViewPanel.SetFocusToList();
            }
        }
        
        private static void SessionControllerIncompleteMeasurementRemovedAtDisconnect(IMeasurement measurement)
        {
            // The localized message gets the removed measurement's DateTime inserted.
            DialogManager.ShowCustomMessageBox(
                string.Format(Strings.SessionControllerIncompleteMeasurementRemovedAtDisconnect_message, measurement.DateTime),
                Strings.SessionControllerIncompleteMeasurementRemovedAtDisconnect_Title,
                WinForms.MessageBoxButtons.OK);
        }

        private void SessionPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName != nameof(SessionController.Session.Measurements))
            {
                return;
            }

            // Detaching before the Measurements property is replaced stops the old collection from
            // forwarding changes.
            SessionController.Session.Measurements.CollectionChanged -= MeasurementsOnCollectionChanged;
        }

        private void SessionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(SessionController.Session.Measurements))
            {
                return;
            }

            // Attaching once the replacement is in place keeps the subscription on whichever
            // collection is current.
            SessionController.Session.Measurements.CollectionChanged += MeasurementsOnCollectionChanged;
        }

        private void SessionsHandlerActiveSessionChanged(ISessionController[] sessionControllers)
        {
            OnPropertyChanged(nameof(IsActive));
        }

        public SessionView View { get; set; }

        /// <summary>
        /// Compares references with the sessions handler's active session.
        /// </summary>
        public bool IsActive => SessionController == myDomain.SessionsHandler.ActiveSession;

        public ISessionController SessionController { get; private set; }

        public ICommand CloseTabCommand { get; set; }

        /// <summary>
        /// Null once RemoveSessionController has cleared SessionController.
        /// </summary>
        public IInstrumentController InstrumentController => SessionController?.InstrumentController;

        public MeasurementsViewModel VmMeasurementView { get; set; }

        public VmMeasurementInformation VmMeasurementInformation { get; set; }

        public ChartViewModel VmChart { get; }

        public ExcelViewModel VmExcel { get; set; }

        public ExcelExportFormatSelectionHelper ExcelExportFormatSelectionHelper { get; }

        public ConnectionsViewModel VmConnections { get; set; }

        public InstrumentsViewModel VmInstruments { get; set; }


        public string Header
        {
            get
            {
                return myHeader;
            }

            set
            {
                myHeader = value;
                // Raises the change even when the value is unchanged.
                OnPropertyChanged("Header");
            }
        }

        public bool IsMeasurementIncoming
        {
            get
            {
                return myIsMeasurementIncoming;
            }

            set
            {
                // For the domain's current session controller the incoming value is ignored and
                // the flag is only cleared, so it never becomes true there.
                if (myMainWindowVm.Domain.SessionController == SessionController)
                {
                    if (myIsMeasurementIncoming)
                    {
                        myIsMeasurementIncoming = false;

                        OnPropertyChanged(nameof(IsMeasurementIncoming));
                    }
                }
                else
                {
                    // For any other session a false-to-true change starts the 500 ms timer. Tick
                    // is removed before it is added so repeated pulses never stack handlers.
                    // Example: set true at 0 ms, the timer ticks at 500 ms, and
                    // MeasurementIncomingTimerTick sets it false and disables the timer.
                    if (!myIsMeasurementIncoming & value)
                    {
                        measurementIncomingTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                        measurementIncomingTimer.Tick -= MeasurementIncomingTimerTick;
                        measurementIncomingTimer.Tick += MeasurementIncomingTimerTick;
                        measurementIncomingTimer.IsEnabled = true;
                    }

                    // Setting true while already true only re-raises the change and does not
                    // restart the timer, so the pulse still ends at the first tick.
                    myIsMeasurementIncoming = value;

                    OnPropertyChanged(nameof(IsMeasurementIncoming));
                }
            }
        }

        public bool IsMeasurementInProgress
        {
            get
            {
                return myIsMeasurementInProgress;
            }

            set
            {
                myIsMeasurementInProgress = value;

                OnPropertyChanged("IsMeasurementInProgress");
            }
        }

        /// <summary>
        /// Both are null without an instrument controller; HandleChangedInstrument raises changes
        /// for them.
        /// </summary>
        public Image InstrumentIcon => InstrumentController?.InstrumentStatus.InstrumentIcon;

        public string Serial => InstrumentController?.InstrumentIdentity.SerialNumber;

        private void UpdateForMissedEvents()
        {
            UpdateHeader();

            OnPropertyChanged("IsOnline");

            SessionControllerOnSessionDirtyChanged();
        }

        private void SubscribeToFileIo()
        {
            myMainWindowVm.Domain.FileIO.ProgressChanged += ProgressChanged;
            myMainWindowVm.Domain.FileIO.TaskCompleted += TaskCompleted;
            myMainWindowVm.Domain.FileIO.ErrorOccurred += ErrorOccurred;
        }

        private void UnsubscribeFromFileIo()
        {
            myMainWindowVm.Domain.FileIO.ProgressChanged -= ProgressChanged;
            myMainWindowVm.Domain.FileIO.TaskCompleted -= TaskCompleted;
            myMainWindowVm.Domain.FileIO.ErrorOccurred -= ErrorOccurred;
        }

        /// <summary>
        /// Detaches from the stored controller first, then stores the current one and subscribes to
        /// it. A null controller leaves nothing subscribed.
        /// </summary>
        private void SetupInstrumentController()
        {
            RemoveInstrumentController();

            myOldInstrumentController = InstrumentController;

            if (InstrumentController == null)
            {
                return;
            }

            InstrumentController.ProgressChanged += ProgressChanged;
            InstrumentController.TaskCompleted += TaskCompleted;
            InstrumentController.ErrorOccurred += ErrorOccurred;
        }

        private void RemoveInstrumentController()
        {
            // Calling it again after the controller is cleared does nothing.
            if (myOldInstrumentController == null)
            {
                return;
            }

            // Closes any open progress display before the three handlers are detached and the
            // stored controller is forgotten.
            ProgressManager.Close();
            myOldInstrumentController.ProgressChanged -= ProgressChanged;
            myOldInstrumentController.TaskCompleted -= TaskCompleted;
            myOldInstrumentController.ErrorOccurred -= ErrorOccurred;

            myOldInstrumentController = null;
        }

        /// <summary>
        /// Shared by file import and the instrument controller; the value is passed on unchanged.
        /// </summary>
        private static void ProgressChanged(int progress)
        {
            ProgressManager.SetProgress(progress);
        }

        private void TaskCompleted()
        {
            // Also runs for instrument tasks. Unsubscribing from FileIO then has no effect,
            // because removing a handler that is not attached leaves the event unchanged.
            UnsubscribeFromFileIo();

            if (!string.IsNullOrEmpty(myOpenedFile))
            {
                ((App)Application.Current).RecentFileOpened(myOpenedFile);

                myMainWindowVm.UpdateRecentFiles();

                myOpenedFile = string.Empty;
            }

            ProgressManager.Close();
        }

        private void ErrorOccurred(Exception exception, string message)
        {
            // The error path ends the import subscription and the progress display before it logs
            // and shows the message under a generic error title.
            UnsubscribeFromFileIo();

            ProgressManager.Close();

            RsVLogger.Log(message, exception);

            DialogManager.ShowCustomMessageBox(message, Strings.Error_UnknownErrorOccurred, WinForms.MessageBoxButtons.OK);
        }

        private void SessionControllerOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(SessionController.FileName))
            {
                UpdateHeader();
            }

            if (propertyChangedEventArgs.PropertyName == nameof(SessionController.InstrumentController))
            {
                HandleChangedInstrument();
            }
        }

        /// <summary>
        /// Passes the new controller, possibly null, to the connections, instruments, measurement
        /// view and Excel view models. It then moves the event subscriptions from the old
        /// controller to the new one and refreshes InstrumentIcon and Serial.
        /// </summary>
        private void HandleChangedInstrument()
        {
            VmConnections.InstrumentController = this.InstrumentController;
            VmInstruments.InstrumentController = this.InstrumentController;
            VmMeasurementView.InstrumentController = this.InstrumentController;
            VmExcel.InstrumentController = this.InstrumentController;

            if (InstrumentController != null)
            {
                // Without an instrument the X2 flag keeps its previous value.
                VmExcel.InstrumentX2Connected = InstrumentController.InstrumentType == InstrumentType.X2;
            }

            if (myOldInstrumentController != null)
            {
                RemoveInstrumentController();
            }

            SetupInstrumentController();

            OnPropertyChanged(nameof(InstrumentIcon));
            OnPropertyChanged(nameof(Serial));
        }

        private void UpdateHeader()
        {
            Header = TabHeaderTextHelpers.GetHeader(SessionController);
        }

        private void MeasurementsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MeasurementsChanged?.Invoke(this, e);
        }

        private void SessionControllerOnSessionDirtyChanged()
        {
            // Handlers of MeasurementsChanged must accept null event args, which this path passes.
            MeasurementsChanged?.Invoke(this, null);
        }

        private void SessionControllerOnMeasurementReceivedFromInstrument(IMeasurement measurement)
        {
            // A completed measurement ends the in-progress state and starts the incoming pulse. A
            // StartTrigger marks a measurement as in progress, and other types change neither
            // flag.
            if (measurement.Type == MeasurementType.Measurement)
            {
                IsMeasurementIncoming = true;
                IsMeasurementInProgress = false;
            }

            if (measurement.Type == MeasurementType.StartTrigger)
            {
                IsMeasurementInProgress = true;
            }


            // The setting is read by name through the settings indexer and cast to bool; only
            // completed measurements beep.
            if ((bool)Settings.Default[nameof(Settings.Default.BeepOnMeasurement)] &&
                measurement.Type == MeasurementType.Measurement)
            {
                SystemSounds.Asterisk.Play();
            }

            // A non-empty ErrorName opens the global error window for any measurement type.
            if (!string.IsNullOrEmpty(measurement.ErrorName))
            {
                DialogManager.ShowGlobalErrorWindow(measurement, SessionController);
            }
        }

        private void MeasurementIncomingTimerTick(object sender, EventArgs e)
        {
            // Going through the property raises the change notification, and on the current
            // session it still just clears the flag.
            IsMeasurementIncoming = false;
            measurementIncomingTimer.IsEnabled = false;
        }

        public void DoSelectAllMeasurements()
        {
            SelectAllMeasurements?.Invoke();
        }

        public void ImportFile(string path)
        {
            // The path is kept for the recent-files list, and the subscription comes before the
            // import starts so that completion or an error reaches TaskCompleted or ErrorOccurred,
            // which unsubscribe again.
            myOpenedFile = path;

            SubscribeToFileIo();

            myMainWindowVm.Domain.FileIO.ImportSession(path, SessionController);

            ProgressManager.Show(
                Application.Current.MainWindow,
                Strings.ProgressManager_OpeningSession);
        }

        private void CloseTab(object o)
        {
            // For a dirty session, Cancel keeps the tab and Yes saves first, keeping the tab if
            // saving fails. Any other answer closes without saving. A clean session closes
            // directly.
            if (SessionController.SessionDirty)
            {
                var answer = SaveHelpers.OpenSaveCheckDialog(SessionController);

                if (answer == CustomDialogResult.Cancel)
                {
                    return;
                }

                if (answer == CustomDialogResult.Yes)
                {
                    if (!myMainWindowVm.SaveSession(SessionController))
                    {
                        return;
                    }
                }
            }

            myMainWindowVm.Domain.SessionsHandler.RemoveSession(SessionController);
        }

        /// <summary>
        /// Disposes the child view models, detaches from the instrument controller and the sessions
        /// handler, and releases the view and the Excel view model. It then unsubscribes from the
        /// controller and its session unless RemoveSessionController already cleared the
        /// controller.
        /// </summary>
        public void Dispose()
        {
            VmConnections.Dispose();
            VmMeasurementInformation.Dispose();
            VmChart.Dispose();
            VmInstruments.Dispose();

            RemoveInstrumentController();

            myDomain.SessionsHandler.ActiveSessionChanged -= SessionsHandlerActiveSessionChanged;

            View?.UnregisterViewEvent(this);
            View = null;
            VmExcel?.Dispose();
            VmExcel = null;

            if (SessionController == null)
            {
                return;
            }

            SessionController.SessionDirtyChanged -= SessionControllerOnSessionDirtyChanged;
            SessionController.MeasurementReceivedFromInstrument -= SessionControllerOnMeasurementReceivedFromInstrument;
            SessionController.Session.Measurements.CollectionChanged -= MeasurementsOnCollectionChanged;
            SessionController.PropertyChanged -= SessionControllerOnPropertyChanged;
            SessionController.Session.PropertyChanged -= SessionPropertyChanged;
            SessionController.Session.PropertyChanging -= SessionPropertyChanging;
        }

        public void ConnectInstrument(string name, ConnectionType connectionType)
        {
            SessionController.ConnectInstrument(name, connectionType);
        }

        public void RemoveSessionController()
        {
            // Detaches each handler the constructor attached to the controller, its session and
            // its measurement collection, then clears the controller. Afterwards
            // InstrumentController returns null and Dispose skips the controller unsubscription.
            if (SessionController == null) return;

            SessionController.SessionDirtyChanged -= SessionControllerOnSessionDirtyChanged;
            SessionController.MeasurementReceivedFromInstrument -= SessionControllerOnMeasurementReceivedFromInstrument;
            SessionController.Session.PropertyChanging -= SessionPropertyChanging;
            SessionController.Session.PropertyChanged -= SessionPropertyChanged;
            SessionController.Session.Measurements.CollectionChanged -= MeasurementsOnCollectionChanged;

            SessionController.IncompleteMeasurementRemovedAtDisconnect -= SessionControllerIncompleteMeasurementRemovedAtDisconnect;
            SessionController.PropertyChanged -= SessionControllerOnPropertyChanged;

            SessionController = null;
        }
    }
}
