namespace Seldanor.View.GUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Microsoft.Win32;

    using OnLine;

    using Seldanor.View.Domain;
    using Seldanor.View.Domain.Device;
    using Seldanor.View.Domain.FileIO;
    using Seldanor.View.Domain.InstrumentCommunication;
    using Seldanor.View.Domain.Session;
    using Seldanor.View.Domain.Utilities;
    using Seldanor.View.Language;
    using Dialogs;
    using Domain.Data;
    using SelvoDorProperties = Properties.Settings;
    using Helpers;
    using Utilities;
    using Utilities.CustomMessageBox;
    using Dialogs.CustomMessageBox;
    using Dialogs.SelvoDorConnection;
    using Application = System.Windows.Application;
    using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
    using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

    /// <summary>
    /// The ViewModel class associated with the main view of the application.
    /// </summary>
    [NeedsRefactoring("Class could be divided into sub components representing their respective views")]
    public sealed class MainWindowViewModel : ViewModelBase, IDisposable
    {
        public const string BaseUnitCrashLogs = "crashlogs.zip";
        public const string BaseUnitLogcatTxt = "logcat.txt";

        /// <summary>
        /// Defines the plain 'WindowTitle' of this VM object.
        /// </summary>
        private static readonly string simpleTitle = AssemblyInfoRetriever.Title;
        private readonly OnLineUpdater myOnLineUpdater;

        /// <summary>
        /// Defines the 'title' of this VM object.
        /// </summary>
        private string title;
        private string fileNameDragDrop;
        private string helpProcessName;
        private const string connectionStringStorage = "webServicesUrl";
        private const string connectionStringStorageTest = "webServicesUrl_Test";

        /// <summary>
        /// Defines the 'fileToImport' of this VM object.
        /// </summary>
        private string fileToImport;

        /// <summary>
        /// Defines the 'domain' of this VM object.
        /// </summary>
        private readonly IDomain domain;

        /// <summary>
        /// Defines the 'myStaticDomain' of this VM object.
        /// </summary>
        private static IDomain myStaticDomain;
        private const int pcInterfaceGeneration = 0;

        // ReSharper disable once InconsistentNaming
        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref UInt32 pcchOut);

        private const string keyBase = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        /// <summary>
        /// Defines the 'mySelectedSession' of this VM object.
        /// </summary>
        private SessionViewModel mySelectedSession;

        /// <summary>
        /// Defines the 'myDispatcher' of this VM object.
        /// </summary>
        private readonly Dispatcher myDispatcher;

        /// <summary>
        /// Occurs when [leaving welcome screen].
        /// </summary>
        public event Action LeavingWelcomeScreen;

        public event Action EnteringWelcomeScreen;
        #region properties

        public IEnumerable<object> RecentFiles
        {
            get
            {
                var app = Application.Current as App;
                // Each recent path becomes a (file name, full path) pair. The list is reversed,
                // presumably putting the most recent entry first.
                var pairs = app.RecentFilePaths.Select(x => new Pair<string, string>(GetFileNameFromPath(x), x));
                return pairs.Reverse();
            }
        }

        /// <summary>
        /// Gets or sets the WindowTitle of this VM object.
        /// </summary>
        public string WindowTitle
        {
            get => title;
            set
            {
                title = value;

                // Set windows title if in TestMode
                if (SelvoDorProperties.Default.TestMode)
                    title = "[TestMode] " + title;

                // Signal update of WindowTitle
                OnPropertyChanged("WindowTitle");
            }
        }

        public string FileNameDragDrop
        {
            get => fileNameDragDrop;
            set
            {
                fileNameDragDrop = value;
                OnPropertyChanged("FileNameDragDrop");
            }
        }


        /// <summary>
        /// Gets Domain.
        /// </summary>
        public IDomain Domain => domain;

        /// <summary>
        /// Gets or sets newCommand.
        /// </summary>
        public ICommand NewCommand { get; set; }

        /// <summary>
        /// Gets or sets openCommand.
        /// </summary>
        public ICommand OpenCommand { get; set; }

        /// <summary>
        /// Gets or sets saveCommand.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Gets or sets saveAsCommand.
        /// </summary>
        public ICommand SaveAsCommand { get; set; }
        
        /// <summary>
        /// Gets or sets exportToCsvFileCommand.
        /// </summary>
        public ICommand ExportToCsvFileCommand { get; set; }

        
        /// <summary>
        /// Gets or sets ExcelTemplatesCommand.
        /// </summary>
        public ICommand ExcelTemplatesCommand { get; set; }

        /// <summary>
        /// Gets or sets settingsCommand.
        /// </summary>
        public ICommand SettingsCommand { get; set; }

        /// <summary>
        /// Gets or sets openMeasurementBrowserCommand.
        /// </summary>
        public ICommand OpenMeasurementBrowserCommandInstrumentControllerDisabled { get; set; }
        public ICommand OpenMeasurementBrowserCommandInstrumentControllerEnabled { get; set; }


        /// <summary>
        /// Gets or sets openHelpCommand.
        /// </summary>
        public ICommand OpenHelpCommand { get; set; }

        /// <summary>
        /// Gets or sets openErrorReportCommand.
        /// </summary>
        public ICommand OpenErrorReportCommand { get; set; }

        /// <summary>
        /// Gets or sets openRecentCommand.
        /// </summary>
        public ICommand OpenRecentCommand { get; set; }

        /// <summary>
        /// Gets or sets openAboutCommand.
        /// </summary>
        public ICommand OpenAboutCommand { get; set; }
        
        /// <summary>
        /// Gets or sets viewDebugDataCommand.
        /// </summary>
        public ICommand ViewDebugDataCommand { get; set; }

        /// <summary>
        /// Gets or sets updateFirmwareCommand.
        /// </summary>
        public ICommand UpdateFirmwareCommand { get; set; }

        /// <summary>
        /// Gets or sets throwExceptionAndOpenLogCommand.
        /// </summary>
        public ICommand ThrowExceptionAndOpenLogCommand { get; set; }

        /// <summary>
        /// Gets or sets crashInDomainCommand.
        /// </summary>
        public ICommand CrashInDomainCommand { get; set; }

        /// <summary>
        /// Gets or sets crashInGuiCommand.
        /// </summary>
        public ICommand CrashInGuiCommand { get; set; }

        /// <summary>
        /// Gets or sets readInstrumentsLogsCommand.
        /// </summary>
        public ICommand ReadInstrumentsLogsCommand { get; set; }
        
        /// <summary>
        /// Gets or sets linkOpenRecentCommand.
        /// </summary>
        public ICommand LinkOpenRecentCommand { get; set; }

        /// <summary>
        /// Gets or sets sendErrorReportCommand.
        /// </summary>
        public ICommand SendErrorReportCommand { get; set; }

        /// <summary>
        /// Gets or sets checkForUpdatesCommand.
        /// </summary>
        public ICommand CheckForUpdatesCommand { get; set; }

        /// <summary>
        /// Gets or sets selectedMeasurementDeleted.
        /// </summary>
        public ICommand SelectedMeasurementDeleted { get; set; }

        /// <summary>
        /// Gets or sets SelectAllMeasurements.
        /// </summary>
        public ICommand SelectAllMeasurements { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether MenuOpened of this ViewModel object
        ///     is in open state.
        /// </summary>
        public bool MenuOpened { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether InstrumentListOpened of this ViewModel object
        ///     is in open state.
        /// </summary>
        public bool InstrumentListOpened { get; set; }

        /// <summary>
        /// Gets a value indicating whether IsTemplatesAvailable of this ViewModel object is available.
        /// </summary>
        public bool IsTemplatesAvailable => !SelvoDorProperties.Default.DisableX2;

        /// <summary>
        /// Gets or sets vMSessions.
        /// </summary>
        public ObservableCollection<SessionViewModel> VmSessions { get; set; }

        /// <summary>
        /// Gets or sets selectedSession.
        /// </summary>
        public SessionViewModel SelectedSession
        {
            get
            {
                return mySelectedSession;
            }
            set
            {
                // Unsubscribe from the old controller before the field changes, so a previously
                // selected session no longer updates the title.
                if (SelectedSession != null)
                    SelectedSession.SessionController.SessionDirtyChanged -= SessionControllerSessionDirtyChanged;

                // Clearing the selection also detaches the controller from the old view model;
                // switching to another session does not.
                if (value == null && SelectedSession != null)
                    SelectedSession.RemoveSessionController();
                
                mySelectedSession = value;

                if (SelectedSession != null)
                    SelectedSession.SessionController.SessionDirtyChanged += SessionControllerSessionDirtyChanged;

                UpdateWindowTitle();

                // Keeps the domain's active session in step with the UI selection, so commands
                // that use Domain.SessionController act on the selected session.
                if (SelectedSession == null)
                    Domain.SessionsHandler.ActiveSession = null;
                else
                {
                    Domain.SessionsHandler.SetSessionById(mySelectedSession.SessionController.Id);
                }

                // Signal update of SelectedSession
                OnPropertyChanged("SelectedSession");
            }
        }
        
        private void SessionControllerSessionDirtyChanged()
        {
            UpdateWindowTitle();
        }
        /// <summary>
        /// Gets the Dispatcher of this VM object.
        /// </summary>
        public Dispatcher Dispatcher => myDispatcher;
        #endregion
        #region public members

        private bool welcomeScreenVisible = true;
        private readonly string[] lockingApps = {"Firefox", "Chrome", "Internet Explorer"};

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// Default constructor. Sets commands and properties associated with the view.
        /// </summary>
        /// <param name="dispatcher">
        /// The dispatcher object to be associated with the VM object.
        /// </param>
        public MainWindowViewModel(Dispatcher dispatcher)
        {
            myDispatcher = dispatcher;
            // TestMode chooses which web service address in app settings the updater uses.
            myOnLineUpdater = new OnLineUpdater(ConfigurationManager.AppSettings[SelvoDorProperties.Default.TestMode ? connectionStringStorageTest : connectionStringStorage], this);
            myOnLineUpdater.PropertyChanged += MyOnLineUpdaterPropertyChanged;
            // This local hides the pcInterfaceGeneration constant; the domain receives the
            // generation read from the executing assembly.
            var pcInterfaceGeneration = AssemblyInfoRetriever.GetExecutingAssemblyFileFormatGeneration();
            domain = new SelvoDorDomain(dispatcher, SelvoDorProperties.Default, pcInterfaceGeneration);
            // Kept in a static field because OpenMeasurementBrowser is static; the last
            // constructed instance wins.
            myStaticDomain = domain;
            // setting default / startup values
            VmSessions = new ObservableCollection<SessionViewModel>();
            WindowTitle = simpleTitle;

            // setting commands associated with VM
            NewCommand = new RelayCommand(NewSession);
            OpenCommand = new RelayCommand(param => OpenSession());
            SaveCommand = new RelayCommand(param => SaveSession(Domain.SessionController), SaveCanExecute);
            SaveAsCommand = new RelayCommand(param => SaveAsSession(Domain.SessionController), SaveAsCanExecute);
            ExportToCsvFileCommand = new RelayCommand(param => ExportCsvSession(Domain.SessionController), SaveAsCanExecute);
            ExcelTemplatesCommand = new RelayCommand(param => OpenExcelTemplates(), OpenExcelTemplatesCanExecute);
            SettingsCommand = new RelayCommand(param => Settings(), SettingsCanExecute);
            OpenMeasurementBrowserCommandInstrumentControllerDisabled = new RelayCommand(param => OpenMeasurementBrowser(false), OpenMeasurementBrowserCanExecuteFromMenu);
            OpenMeasurementBrowserCommandInstrumentControllerEnabled = new RelayCommand(param => OpenMeasurementBrowser(true), OpenMeasurementBrowserCanExecute);
            OpenHelpCommand = new RelayCommand(param => OpenHelp(), OpenHelpCanExecute);
            OpenErrorReportCommand = new RelayCommand(param => OpenErrorReport(), OpenErrorReportCanExecute);
            OpenRecentCommand = new RelayCommand(OpenRecentExecute);
            OpenAboutCommand = new RelayCommand(OpenAbout);
            UpdateFirmwareCommand = new RelayCommand(UpdateFirmware, BaseUnitConnectedCanExecute);
            ThrowExceptionAndOpenLogCommand = new RelayCommand(ThrowTestExceptionAndOpenLog);
            CrashInDomainCommand = new RelayCommand(CrashInDomain);
            CrashInGuiCommand = new RelayCommand(CrashInGui);
            ReadInstrumentsLogsCommand = new RelayCommand(ReadInstrumentsLogs, BaseUnitConnectedCanExecute);
            SendErrorReportCommand = new RelayCommand(SendErrorReport);
            CheckForUpdatesCommand = new RelayCommand(CheckForUpdates);
            SelectedMeasurementDeleted = new RelayCommand(param => DeleteSelectedMeasurements(), DeleteSelectedMeasurementsCanExecute);
            SelectAllMeasurements = new RelayCommand(e => DoSelectAllMeasurements(), SelectAllMeasurementsCanExecute);
            LinkOpenRecentCommand = new RelayCommand(OpenRecentExecute);

            // Attach events.
            Domain.SessionsHandler.SessionAdded += SessionsHandlerOnSessionAdded;
            Domain.SessionsHandler.SessionDeleted += SessionsHandlerOnSessionDeleted;
            Domain.SessionsHandler.ActiveSessionChanged += SessionsHandlerOnActiveSessionChanged;
            Domain.ConnectionsHandler.TimeNeedsToBeSynchronized += ConnectionsHandlerTimeNeedsToBeSynchronized;
            Domain.ConnectionsHandler.AvailableInstrumentsChanged += ConnectionsHandlerAvailableInstrumentsChanged;
            Domain.ConnectionsHandler.InstrumentFailure += ConnectionsHandlerInstrumentFailure;
            Domain.ConnectionsHandler.ConnectionFailure += ConnectionsHandlerConnectionFailure;
            Domain.PropertyChanged += DomainPropertyChanged;
            PropertyChanged += MainWindowVmPropertyChanged;
            
            AddSelvoDorViewUpdateIfExist();
        }

        private void DomainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the active instrument controller affects CanExecute of the
            // instrument commands, so other property changes are ignored.
            if (e.PropertyName != nameof(domain.InstrumentController))
                return;

            CommandManager.InvalidateRequerySuggested();
        }

        private void MainWindowVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Setting FileNameDragDrop is what opens a dropped file; this view model listens to
            // its own PropertyChanged for it.
            if (!e.PropertyName.Equals("FileNameDragDrop"))
                return;

            OpenDragDropSession(fileNameDragDrop);
        }

        private void AddSelvoDorViewUpdateIfExist()
        {
            myOnLineUpdater.AddSelvoDorViewUpdate(pcInterfaceGeneration, Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        private void MyOnLineUpdaterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Updater events may arrive on another thread; the handler re-runs itself on the UI
            // dispatcher before raising property changes.
            if (!myDispatcher.CheckAccess())
            {
                myDispatcher.Invoke(() => MyOnLineUpdaterPropertyChanged(sender, e));
                return;
            }
            
            if (e.PropertyName == "AnyUpdates")
            {
                OnPropertyChanged(nameof(AnyUpdates));
            }
            else if (e.PropertyName == "Alive")
            {
                var onlineUpdater = sender as OnLineUpdater;
                if (onlineUpdater == null)
                    return;
                // When the updater becomes reachable and no updates are known yet, the application
                // and all ready instruments are registered again for a fresh check.
                if (onlineUpdater.Alive && !AnyUpdates)
                {
                    AddSelvoDorViewUpdateIfExist();
                    // Called with null; the handler ignores its argument and reads the instruments
                    // from the connections handler.
                    ConnectionsHandlerAvailableInstrumentsChanged(null);
                }
            }
        }

        private static void ConnectionsHandlerTimeNeedsToBeSynchronized(IInstrumentController instrumentController)
        {
            var signalClose = new SignalClose();
            // Make task that will close the messagebox when the instrument is disconnected
            bool stopTask = false;
            // The polling task runs until the dialog returns or the instrument disconnects;
            // setting CloseDialog closes the open dialog so the user is not asked to sync a clock
            // that can no longer be reached.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // stopTask is a captured local without volatile or locking; the task checks it
                    // every 100 ms.
                    if (stopTask)
                        return;

                    if (instrumentController.InstrumentStatus.InstrumentState == InstrumentStates.Disconnected)
                    {
                        signalClose.CloseDialog = true;
                        return;
                    }

                    Thread.Sleep(100);
                }
            });

            try
            {
                // DisplayName must contain a '–' that is preceded by one character to drop; for
                // "Base unit – 1234" the name becomes "Base unit". Without a '–' the Substring
                // length is -2 and this throws.
                string instrumentName = instrumentController.DisplayName.Substring(0, instrumentController.DisplayName.LastIndexOf('–') - 1);
                
                // Show notification window
                if (DialogManager.ShowCustomMessageBox(
                        String.Format(Environment.NewLine + 
                            Strings.AdjustDateTimeSelvoDor452Dialog_Content + Environment.NewLine,
                            Environment.NewLine,
                            instrumentController.GetDateTime(),
                            DateTime.Now,
                            instrumentName),
                        String.Format(Strings.AdjustDateTimeSelvoDor452Dialog_Header, instrumentName),
                        MessageBoxButtons.YesNo,
                        new[] { Strings.AdjustDateTimeSelvoDor452Dialog_YesButton, Strings.AdjustDateTimeSelvoDor452Dialog_NoButton },
                        false,
                        signalClose) ==
                    CustomDialogResult.Yes)
                {
                    // Set instrument-time to system-time
                    instrumentController.SetDateTime(DateTime.Now);
                }
            }
            finally
            {
                // Set in finally so the polling task always stops, even when showing the dialog or
                // reading the instrument time throws.
                stopTask = true;
            }
        }

        private void ConnectionsHandlerAvailableInstrumentsChanged(List<AvailableInstrumentItem> instruments)
        {
            if (!myDispatcher.CheckAccess())
            {
                myDispatcher.Invoke(() =>ConnectionsHandlerAvailableInstrumentsChanged(instruments));
                return;
            }

            CommandManager.InvalidateRequerySuggested();
            // The instrument update list is rebuilt from scratch on each change, so disconnected
            // instruments drop out; only instruments that can update firmware and are ready for
            // measurement are added.
            myOnLineUpdater.ClearInstrumentUpdates();
            foreach (var instrument in Domain.ConnectionsHandler.EveryInstrumentController.Where(it => it.CanUpdateFirmware && it.InstrumentStatus.InstrumentState == InstrumentStates.ConnectedReadyForMeasurement))
            {
                myOnLineUpdater.AddInstrumentUpdate(instrument);
            }
        }

        private void ConnectionsHandlerInstrumentFailure(InstrumentFailureArgs args)
        {
            DialogManager.ShowRsViewError(args.InstrumentName, FailureStrings.GetString(args.Failure), SelectedSession, true);
        }

        private void ConnectionsHandlerConnectionFailure(object sender, InstrumentFailureArgs args)
        {
            var instrumentName = args.InstrumentName ?? args.ConnectionAddress;
            DialogManager.ShowRsViewError(instrumentName, FailureStrings.GetString(args.Failure), SelectedSession, true);
        }

        public bool AnyUpdates => myOnLineUpdater.AnyUpdates;

        private void SessionsHandlerOnActiveSessionChanged(ISessionController[] sessionControllers)
        {
            // Handler reads index 1 of the array, so the array must hold at least two entries; the
            // view model of the controller at index 1 is selected.
            var currentViewModel = VmSessions.FirstOrDefault(x => x.SessionController == sessionControllers[1]);
            // The equality check prevents re-entering the SelectedSession setter, which itself
            // calls SetSessionById and could raise this event again.
            if (currentViewModel != null && currentViewModel != SelectedSession)
            {
                SelectedSession = currentViewModel;
            }
        }

        private void SessionsHandlerOnSessionAdded(ISessionController sessionController)
        {
            // Create viewModel with handler
            var sessionViewModel = new SessionViewModel(this, sessionController, domain, myDispatcher);

            // Subscribe to Measurements changed handler.
            sessionViewModel.MeasurementsChanged += MeasurementsOnCollectionChanged;

            // Add viewModel to available sessions.
            VmSessions.Add(sessionViewModel);
            // Set selected session to be the new session
            SelectedSession = sessionViewModel;
            // A pending file is imported only into a session with no instrument controller;
            // sessions created for instruments leave fileToImport set for a later file session.
            if (fileToImport != null && sessionController.InstrumentController == null)
            {
                // FileName is set before importing so that IsFileToOpenAlreadyOpen treats this
                // path as open, and the window title shows it.
                SelectedSession.SessionController.FileName = fileToImport;

                ImportFile(fileToImport);
            }

            UpdateWindowTitle();
        }

        // ReSharper disable once MemberCanBeMadeStatic.Global
        public string ImportLabel => Strings.WelcomeView_Button_BrowseBaseUnit;

        /// <summary>
        /// Handles a deleted session.
        /// </summary>
        private void SessionsHandlerOnSessionDeleted(ISessionController sessionController)
        {
            // Find matching viewModel
            var viewModel = VmSessions.FirstOrDefault(x => x.SessionController == sessionController);

            // If no match, return
            if (viewModel == null)
                return;

            // Dont listen to measurements handler anymore
            viewModel.MeasurementsChanged -= MeasurementsOnCollectionChanged;

            // Make sure the viewModel doesn't listen to any events anymore
            viewModel.Dispose();

            // Remove session
            VmSessions.Remove(viewModel);

            // With no sessions left, the selection is cleared (detaching the controller) and the
            // welcome screen is shown again; otherwise the first remaining session is selected.
            if (VmSessions.Count < 1)
            {
                SelectedSession = null;
                EnterWelcomeScreen();
            }
            else
            {
                SelectedSession = VmSessions.First();
            }
        }

        /// <summary>
        /// Determine if the delete selected measurements can be executed.
        /// </summary>
        /// <param name="obj">Parameter in this case not in use, but could be any type.</param>
        /// <returns>A bool value, where true equals: can execute and false equals can not execute.</returns>
        private bool DeleteSelectedMeasurementsCanExecute(object obj)
        {
            return SelectedSession?.SessionController?.SelectedMeasurements.Count > 0;
        }

        /// <summary>
        /// Method which deletes all the selected measurements.
        /// </summary>
        private void DeleteSelectedMeasurements()
        {
            SelectedSession.VmMeasurementView.DeleteSelectedMeasurements();
        }

        /// <summary>
        /// Determine if the select all measurements can be executed.
        /// </summary>
        /// <param name="obj">Parameter in this case not in use, but could be any type.</param>
        /// <returns>A bool value, where true equals: can execute and false equals can not execute.</returns>
        private bool SelectAllMeasurementsCanExecute(object obj)
        {
            return SelectedSession?.SessionController?.Session?.Measurements?.Count > 0;
        }

        /// <summary>
        /// Method which select all the measurements in the Session.
        /// </summary>
        private void DoSelectAllMeasurements()
        {
            SelectedSession.DoSelectAllMeasurements();
        }

        /// <summary>
        /// Dispose the VmMainView-objects.
        /// </summary>
        public void Dispose()
        {
            Domain.Dispose();
        }

        #endregion

        

        private void UpdateWindowTitle()
        {
            if (SelectedSession == null)
            {
                WindowTitle = simpleTitle;
                return;
            }
            
            var selectedSessionController = SelectedSession.SessionController;
            var file = selectedSessionController.FileName;
            // An unsaved file shows as "Title (file*)"; an unnamed dirty session shows as "Title
            // *".
            WindowTitle = selectedSessionController.SessionDirty ? GetTitleOnSessionDirty(file) : GetTitleOnSessionClean(file);
        }

        private static string GetTitleOnSessionDirty(string file)
        {
            if (string.IsNullOrEmpty(file))
                return simpleTitle + " *";

            return simpleTitle + " (" + file + "*)";
        }

        private static string GetTitleOnSessionClean(string file)
        {
            return string.IsNullOrEmpty(file) ? simpleTitle : simpleTitle + " (" + file + ")";
        }

        private void MeasurementsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Only additions leave the welcome screen; removals, resets and a null argument never
            // return to it.
            if (notifyCollectionChangedEventArgs?.Action != NotifyCollectionChangedAction.Add)
            {
                // We only want to show startup screen when there are no measurements
                return;
            }

            LeaveWelcomeScreen();
        }

        /// <summary>
        /// Signal an update of recentfiles list
        /// </summary>
        public void UpdateRecentFiles()
        {
            OnPropertyChanged(nameof(RecentFiles));
        }

        public bool PerformSaveCheck()
        {
            // Each dirty session is asked about in turn. Cancel or a failed save returns false,
            // which stops the remaining prompts; No skips that session.
            foreach (var session in Domain.SessionsHandler.AllSessionControllers.Where(it => it.SessionDirty))
            {
                var result = SaveHelpers.OpenSaveCheckDialog(session);

                switch (result)
                {
                    case CustomDialogResult.Yes:
                        if (!SaveSession(session))
                            return false;
                        break;

                    case CustomDialogResult.No:
                        continue;

                    case CustomDialogResult.Cancel:
                        return false;
                }
            }

            return true;
        }

        #region private members

        public void OpenExternallyLoadedFile(string filename)
        {
            var app = Application.Current as App;

            app.CurrentStartupMode = App.StartupMode.ExternalFileOpen;

            if (!File.Exists(filename))
            {
                // file not found
                return;
            }

            // add file to a new session, because otherwise null exception is thrown, since there is no original session
            fileToImport = filename;
            // AddSessionController raises SessionAdded synchronously in the handler above, which
            // picks up fileToImport; the field must therefore be set before this call.
            Domain.SessionsHandler.AddSessionController(string.Empty, null);
        }

        private void ImportFile(string filename)
        {
            // Cleared first so a later session added without a file is not given the same file
            // again.
            fileToImport = null;

            LeaveWelcomeScreen();

            Domain.FileIO.TaskCompleted += FileIOOnTaskCompleted;
            Domain.FileIO.ErrorOccurred += FileIOOnErrorOccurred;

            // import file to selected session
            SelectedSession.ImportFile(filename);

            OnPropertyChanged("RecentFiles");

            FocusCurrentApplicationWindow();
        }

        private static void FocusCurrentApplicationWindow()
        {
            //Don't steal focus, just request it.
            Application.Current.MainWindow.Topmost = true;
            Application.Current.MainWindow.Topmost = false;
        }

        private void NewSession(object param)
        {
            // Captured before LeaveWelcomeScreen clears the flag.
            bool welcomeScreenWasPresent = welcomeScreenVisible;

            LeaveWelcomeScreen();

            //When the welcome screen was visible, there were no measurements and hence no session. When we start a new
            //session we must not create a new session.
            if (welcomeScreenWasPresent && Domain.SessionsHandler.AllSessionControllers.Count > 0) 
                return;

            Domain.SessionsHandler.AddSessionController(string.Empty, null);
        }

        /// <summary>
        /// Method the leave the welcome screen aka quick start screen
        /// </summary>
        private void LeaveWelcomeScreen()
        {
            if (!welcomeScreenVisible)
                return;

            // Welcome screen no longer visible
            welcomeScreenVisible = false;
            LeavingWelcomeScreen?.Invoke();
        }

        private void EnterWelcomeScreen()
        {
            welcomeScreenVisible = true;
            EnteringWelcomeScreen?.Invoke();
        }

        private void OpenSession()
        {
            var fileOpenDialog = new OpenFileDialog { Filter = Strings.FileFormat_X2View + "|*.rsv;*.x2v" };
            var dialogResult = fileOpenDialog.ShowDialog();
            if (dialogResult == false)
            {
                // user aborted open session
                return;
            }

            if (IsFileToOpenAlreadyOpen(fileOpenDialog.FileName))
            {
                return;
            }

            // Create session from selected file.
            // if it's not an instrument session, it's fine the InstrumentController
            // is null for now, and replaced by the session observer
            fileToImport = fileOpenDialog.FileName;
            Domain.SessionsHandler.AddSessionController(string.Empty, null);
        }

        /// <summary>
        /// Open a session from file path
        /// </summary>
        /// <param name="fileName">A value containing the full path to a x2x/rsv file</param>
        private void OpenDragDropSession(string fileName)
        {
            try
            {
                
                if (IsFileToOpenAlreadyOpen(fileName))
                {
                    return;
                }

                // Create session from selected file.
                // if it's not an instrument session, it's fine the InstrumentController
                // is null for now, and replaced by the session observer
                fileToImport = fileName;
                Domain.SessionsHandler.AddSessionController(string.Empty, null);
            }
            catch (Exception)
            {
            }
        }

        public bool SaveSession(ISessionController sessionController)
        {
            bool output;
            // A session without a file name is saved through the Save As dialog instead.
            if (string.IsNullOrEmpty(sessionController.FileName))
            {
                output = SaveAsSession(sessionController);
            }
            else
            {
                output = SaveFile(sessionController);
            }

            return output;
        }

        private bool SaveCanExecute(object obj)
        {
            // Save needs both a saveable session (at least one dose measurement) and unsaved
            // changes.
            return SaveAsCanExecute(obj) && Domain.SessionController.SessionDirty;
        }

        /// <summary>
        /// Instantiate and handle a saveFileDialog
        /// </summary>
        private bool SaveAsSession(ISessionController sessionController)
        {
            // Saving is refused while the instrument still has data coming in; the user is told
            // how long to wait.
            if (IsFetchingDataOngoing(sessionController))
                return false;

            var saveFileDialog = new SaveFileDialog
            {
                Filter = Strings.FileFormat_X2View + "|*.rsv",
                DefaultExt = Strings.FileFormat_X2View,
                AddExtension = true,
                RestoreDirectory = true
            };

            var saveDialogResult = saveFileDialog.ShowDialog();

            bool success = true;
            if (saveDialogResult != null && (bool)saveDialogResult)
            {
                var filename = saveFileDialog.FileName;

                // append extension
                if (!filename.EndsWith(".rsv")) filename += ".rsv";

                sessionController.FileName = filename;
                success = SaveFile(sessionController);
                // SessionSavedAs is called even when SaveFile failed, since the file name was
                // already assigned.
                sessionController.SessionSavedAs(filename);
            }

            // True only if the dialog was confirmed and the file was written; cancelling returns
            // false, so PerformSaveCheck stops.
            return (saveDialogResult != null) && (bool)saveDialogResult && success;
        }

        private void ExportCsvSession(ISessionController sessionController)
        {
            if (IsFetchingDataOngoing(sessionController))
                return;

            var saveFileDialog = new SaveFileDialog
            {
                Filter = Strings.FileFormat_Csv + "|*.csv",
                DefaultExt = Strings.FileFormat_Csv,
                AddExtension = true,
                RestoreDirectory = true
            };

            var saveDialogResult = saveFileDialog.ShowDialog();

            if (saveDialogResult != null && (bool)saveDialogResult)
            {
                var filename = saveFileDialog.FileName;

                // append extension
                if (!filename.EndsWith(".csv")) saveFileDialog.FileName = filename + ".csv";
                SaveCsvFile(sessionController, saveFileDialog.FileName);
            }
        }

        private bool SaveAsCanExecute(object o)
        {
            // Save As and CSV export are enabled only when the active session has at least one
            // dose measurement.
            var measurements = Domain?.SessionController?.Session?.Measurements;
            if (measurements == null)
                return false;

            // Is there at least one dose measurement
            return measurements.Any(m => m.Type == MeasurementType.Dose);
        }

        /// <summary>
        /// Exports the session to a csv file.
        /// </summary>
        private void SaveCsvFile(ISessionController sessionController, string fileName)
        {
            if (IsFetchingDataOngoing(sessionController))
                return;

            ProgressManager.Show(Application.Current.MainWindow, Strings.ProgressManager_SavingSession, false, false, true);

            var value = Domain.FileIO.ExportCsvSession(fileName, sessionController);

            ProgressManager.Close();

            if (!value)
            {
                // Show failure message.
                ErrorOccurred(Domain.FileIO.LastException, Domain.FileIO.LastException.Message);
            }
        }

        /// <summary>
        /// Returns true if the save operation has succeeded.
        /// </summary>
        private bool SaveFile(ISessionController sessionController)
        {
            if (IsFetchingDataOngoing(sessionController))
                return false;

            ProgressManager.Show(Application.Current.MainWindow, Strings.ProgressManager_SavingSession, false, false, true);

            // Files are written with the format generation of the running assembly.
            var generationNumber = AssemblyInfoRetriever.GetExecutingAssemblyFileFormatGeneration();
            var value = Domain.FileIO.ExportSession(sessionController.FileName, sessionController, generationNumber);

            ProgressManager.Close();

            if (value)
            {
                // Note: add to recent files
                ((App)Application.Current).RecentFileOpened(sessionController.FileName);
                OnPropertyChanged(nameof(RecentFiles));
            }
            else
            {
                // Show failure message.
                ErrorOccurred(Domain.FileIO.LastException, Domain.FileIO.LastException.Message);
            }

            UpdateWindowTitle();

            return value;
        }
        
        private static bool IsFetchingDataOngoing(ISessionController sessionController)
        {
            if (sessionController?.InstrumentController == null)
                return false;

            // Zero means no data is pending; any other value is shown to the user as the wait
            // time.
            int remainingTime = sessionController.InstrumentController.RemainingWaitTimeForOngoingData;
            if (remainingTime == 0)
                return false;

            DialogManager.ShowCustomMessageBox(string.Format(Strings.VmMainWindow_SaveAtOngoingDataMessage, remainingTime), Strings.VmMainWindow_SaveAtOngoingDataDialogHeader, MessageBoxButtons.OK);

            return true;
        }
        
        private bool OpenMeasurementBrowserCanExecute(object obj)
        {
            return Domain.ConnectionsHandler.IsConnected;
        }
        
        private bool OpenMeasurementBrowserCanExecuteFromMenu(object obj)
        {
            return Domain.InstrumentController?.InstrumentStatus?.InstrumentState == InstrumentStates.ConnectedReadyForMeasurement;
        }

        private bool BaseUnitConnectedCanExecute(object o)
        {
            // Unlike the menu check above, InstrumentStatus is not null-checked here.
            return Domain.InstrumentController?.InstrumentStatus.InstrumentState == InstrumentStates.ConnectedReadyForMeasurement;
        }

        private static void OpenExcelTemplates()
        {
            if (!(SelvoDorProperties.Default["UrlExcelTemplates"] is string urlString) || string.IsNullOrEmpty(urlString))
            {
                return;
            }

            Process.Start(urlString);
        }

        private bool OpenExcelTemplatesCanExecute(object obj)
        {
            return IsTemplatesAvailable;
        }

        private void OpenErrorReport()
        {
            Domain.OpenLogFile();
        }

        private void UpdateFirmware(object obj)
        {
            var openFileDialog = new OpenFileDialog { Filter = $"Zip files|*.zip|{Strings.FileFormat_AllFiles}|*.*" };
            var dialogResult = openFileDialog.ShowDialog();
            if (dialogResult == null || !(bool)dialogResult)
                return;

            var fileStream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
            // The stream is handed to the instrument controller, which is expected to read the
            // firmware from it.
            Domain.InstrumentController.UpdateFirmwareVersion(fileStream);

            // The progress window is shown after the update has been started.
            ProgressManager.Show(Application.Current.MainWindow, Strings.ProgressManager_UpdatingFirmware, true, true);
        }

        private void ThrowTestExceptionAndOpenLog(object obj)
        {
            Domain.TestLogging();
        }

        private void CrashInDomain(object obj)
        {
            Domain.CrashInDomain();
        }
        
        private void ReadInstrumentsLogs(object obj)
        {
            var folderBrowserDialog = new FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            try
            {
                SaveConnectedInstrumentLogsAsZips(folderBrowserDialog.SelectedPath);
            }
            catch (IOException e)
            {
                RsVLogger.Log("Cannot open instruments logs", e);
            }
        }

        private void SaveConnectedInstrumentLogsAsZips(string path)
        {
            var exceptions = new List<string>();

            // Logs are collected only from instruments ready for measurement; instruments that
            // return null are skipped without error.
            foreach (var instrument in Domain.ConnectionsHandler.EveryInstrumentController.Where(it => it.InstrumentStatus.InstrumentState == InstrumentStates.ConnectedReadyForMeasurement))
            {
                try
                {
                    var bytes = instrument.GetInstrumentLogsAsZip();
                    if(bytes == null)
                    {
                        continue;
                    }

                    // Each archive is named after the instrument serial number, so a second run in
                    // the same folder overwrites earlier files.
                    File.WriteAllBytes(Path.Combine(path, $"{instrument.InstrumentIdentity.SerialNumber}.zip"), bytes);
                }
                catch (IOException e)
                {
                    // IO failures per instrument are collected so the remaining instruments are
                    // still saved; they are thrown together at the end as one IOException.
                    exceptions.Add($"{instrument.InstrumentIdentity.SerialNumber} {e.Message}");
                }
            }

            if (exceptions.Any())
            {
                throw new IOException(string.Join(", ", exceptions));
            }

        }

        private void OpenRecentExecute(object o)
        {
            // A non-string parameter becomes null; File.Exists returns false for null, so this
            // shows the not-found message.
            var filename = o as string;

            if (!File.Exists(filename))
            {
                DialogManager.ShowCustomMessageBox(Strings.Error_CouldNotFindFile, MessageBoxButtons.OK);
                return;
            }

            if (IsFileToOpenAlreadyOpen(filename))
            {
                return;
            }

            // Create session from selected file.
            // if it's not an instrument session, it's fine the InstrumentController
            // is null for now, and replaced by the session observer
            fileToImport = filename;
            Domain.SessionsHandler.AddSessionController(string.Empty, null);
        }

        private bool IsFileToOpenAlreadyOpen(string absolutePath)
        {
            // Comparison is exact and case-sensitive on the stored path, so the same file reached
            // through a differently written path opens again.
            bool anySameNames = Domain.SessionsHandler.AllSessionControllers.Any(it => it.FileName == absolutePath);

            if (anySameNames)
            {
                return true;
            }

            return false;
        }

        private void FileIOOnErrorOccurred(Exception exception, string message)
        {
            Domain.FileIO.TaskCompleted -= FileIOOnTaskCompleted;
            Domain.FileIO.ErrorOccurred -= FileIOOnErrorOccurred;
        }

        private void FileIOOnTaskCompleted()
        {
            Domain.FileIO.TaskCompleted -= FileIOOnTaskCompleted;
            Domain.FileIO.ErrorOccurred -= FileIOOnErrorOccurred;
            LeaveWelcomeScreen();
            OnPropertyChanged(nameof(RecentFiles));
        }

        private void SendErrorReport(object obj)
        {
            // Logs are collected on a background thread so the UI stays responsive; the report
            // window is then marshalled back to the dispatcher.
            new Thread(() =>
            {
                SaveLogsAsZips();
                OnFinishedSaveLogsAsZips();
            }) { IsBackground = true }.Start();
        }

        /// <remarks>NOT RUNNING IN UI-THREAD</remarks>
        private void SaveLogsAsZips()
        {
            var userStorageFolder = AssemblyInfoRetriever.GetUserStoragePath();

            try
            {
                // Any failure is swallowed, so the error report window is still shown with
                // whatever logs were written.
                SaveConnectedInstrumentLogsAsZips(userStorageFolder);
            }
            catch
            {

            }
        }

        /// <remarks>NOT RUNNING IN UI-THREAD</remarks>
        private void OnFinishedSaveLogsAsZips()
        {
            try
            {
                myDispatcher.Invoke(() =>
                                    {
                                        DialogManager.ShowErrorReportWindow();
                                    });
            }
            catch (Exception)
            {
                // In this case just ignore we were unable to show the error reports.
            }
        }


        private void CheckForUpdates(object obj)
        {
            var viewModel = new UpdateNotificationViewModel(myOnLineUpdater);
            
            DialogManager.ShowUpdateNotificationWindow(viewModel);


            // ShowUpdateNotificationWindow is expected to block until the window closes, after
            // which the view model is disposed.
            viewModel.Dispose();
        }

        private static void OpenMeasurementBrowser(bool selectInstrumentControllerEnabled)
        {
            try
            {
                if (selectInstrumentControllerEnabled)
                {
                    // The enabled variant first creates a session for every connected instrument;
                    // an exception here or in the browser is reported as a disconnect during
                    // transfer.
                    myStaticDomain.SessionsHandler.CreateSessionsForAllConnectedInstruments();
                }

                DialogManager.ShowMeasurementBrowser(selectInstrumentControllerEnabled);
            }
            catch {
                DialogManager.ShowCustomMessageBox(Strings.Error_BU_DisconnectedDuringTransfer, Strings.Error_UnknownErrorOccurred, MessageBoxButtons.OK);
            }
        }

        private static void Settings()
        {
            DialogManager.ShowSettingsWindow(false);
        }

        private static bool SettingsCanExecute(object obj)
        {
            return true;
        }

        private void OpenHelp()
        {
            string associatedApplication;
            Process process = null;
            var startInfo = new ProcessStartInfo();
            try
            {
                UInt32 arraySize = 0;
                // First call passes a null buffer to read only the required length into arraySize;
                // the shell reports that case with return code 1 (S_FALSE), so any other code
                // means no association could be read.
                var returnCode = AssocQueryString(AssocF.None, AssocStr.FriendlyAppName, ".pdf", null, null, ref arraySize);
                if (returnCode != 1)
                {
                    throw new InvalidOperationException("Could not determine associated string");
                }

                var arrayString = new StringBuilder((int)arraySize);
                // Second call fills a buffer sized from the first call; only 0 (S_OK) counts as
                // success here.
                returnCode = AssocQueryString(AssocF.None, AssocStr.FriendlyAppName, ".pdf", null, arrayString, ref arraySize);
                if (returnCode != 0)
                {
                    throw new InvalidOperationException("Could not determine associated string");
                }

                associatedApplication = arrayString.ToString();

                // When one of the browser names in lockingApps is a substring of the .pdf handler's
                // friendly name (e.g. "Chrome" in "Google Chrome"), the manual is opened with the
                // reader executable found under App Paths, with the file as a quoted argument,
                // instead of through the browser.
                if (Array.Exists(lockingApps, app => associatedApplication.Contains(app)))
                {
                    try
                    {
                        startInfo.FileName =  GetPathForExe("AcroRd32.exe");
                        if (string.IsNullOrEmpty(startInfo.FileName) || !startInfo.FileName.Contains("AcroRd32.exe"))
                        {
                            throw new InvalidOperationException("Could not find Acrobat Reader");
                        }

                        startInfo.Arguments = "\"" + HelpFileName + "\"";


                    }
                    catch (Exception)
                    {
                        throw new InvalidOperationException("Error when trying to find Acrobat Reader");
                    }
                }
                else
                {
                    startInfo.FileName = HelpFileName;
                }

                // The executable path is quoted so that paths containing spaces are passed to
                // Process.Start as one file name.
                startInfo.FileName = "\"" + startInfo.FileName + "\"";
                process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                DialogManager.ShowCustomMessageBox(Strings.Error_CannotOpenHelpFile,
                        Strings.Error_UnknownErrorOccurred + ":" + ex.Message, MessageBoxButtons.OK);
            }

            // Process.Start can return null, for example when an already running handler reuses
            // its process; then no name is stored and OpenHelpCanExecute checks with the previous
            // helpProcessName.
            if (process == null)
                return;

            // Stored so OpenHelpCanExecute can disable the help command while this process still
            // has the manual open.
            helpProcessName = process.ProcessName;
        }


        private string GetPathForExe(string fileName)
        {
            var key = Registry.LocalMachine;
            // The App Paths key for the executable holds its full path as the default (unnamed)
            // value; null is returned when the key is absent.
            var subKey = key.OpenSubKey(string.Format("{0}\\{1}", keyBase, fileName));
            object returnObject = null;
            if (subKey != null)
            {
                returnObject = subKey.GetValue(string.Empty);
                subKey.Close();
            }

            return (string)returnObject;
        }

        private bool OpenHelpCanExecute(object obj)
        {
            var hasHelpFile = !string.IsNullOrEmpty(HelpFileName);
            // HelpFileName is evaluated before HelpFileNameNoPath in this argument list, which
            // updates the no-path name first.
            var consumerNotInProgress = !ProcessHelper.IsProcessDocumentOpen(helpProcessName, HelpFileName, HelpFileNameNoPath);

            return hasHelpFile && consumerNotInProgress;
        }

        private static string HelpFileName
        {
            get
            {
                var exeLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(6);
                var help = exeLocation + @"\Resources\Help\SelvoDor_View_Manual.pdf";
                string localizedPdfFileName;

                // For a UI culture of "de" this looks for SelvoDor_View_Manual_de.pdf and falls
                // back to the English manual if that file is missing; null is returned only when
                // the English manual is missing too.
                var currentLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                if (currentLanguage == "en")
                {
                    localizedPdfFileName = help;
                    // Side effect of the getter: HelpFileNameNoPath is set here and read by
                    // OpenHelpCanExecute, so HelpFileName must be evaluated before it.
                    HelpFileNameNoPath = Path.GetFileNameWithoutExtension(help);
                }
                else
                {
                    //Manual in current language
                    HelpFileNameNoPath = $"SelvoDor_View_Manual_{currentLanguage}";
                    localizedPdfFileName = exeLocation + @"\Resources\Help\SelvoDor_View_Manual_" + currentLanguage + ".pdf";

                    //If help is not available in current UI language, fallback to English
                    if (!File.Exists(localizedPdfFileName))
                        localizedPdfFileName = help;

                }

                return !File.Exists(localizedPdfFileName) ? null : localizedPdfFileName;
            }
        }
        private static string HelpFileNameNoPath { get; set; }


        /// <summary>
        /// Show an error message task dialog containing the specified message string
        /// </summary>
        /// <param name="message"></param>
        internal static void ErrorOccurred(Exception exception,string message)
        {
            // Make sure progress window is closed.
            ProgressManager.Close();

            // log the error.
            RsVLogger.Log(message, exception);

            DialogManager.ShowCustomMessageBox(message, Strings.Error_UnknownErrorOccurred, MessageBoxButtons.OK);
        }


        private static bool OpenErrorReportCanExecute(object o)
        {
            return RsVLogger.LogfileExists;
        }

        private static void OpenAbout(object o)
        {
            var owner = o as Window;
            new Dialogs.About(owner).ShowDialog();
        }


        private static void CrashInGui(object obj)
        {
            // make an index exception
            // ReSharper disable once UnusedVariable
            var i = new int[2];
            // ReSharper disable once RedundantAssignment
            i[2] = 2;
        }

        private static string GetFileNameFromPath(string path)
        {
            var output = string.Empty;

            // Only backslashes are treated as separators; "C:\data\a.rsv" gives "a.rsv", and a
            // path without one is returned whole.
            var pathComponents = path.Split("\\".ToCharArray());
            
            if(pathComponents.Any())
            {
                output = pathComponents.Last();
            }

            return output;
        }



        [Flags]
        // ReSharper disable once InconsistentNaming
        public enum AssocF
        {
            None = 0,
        }

        /// <summary>
        /// Values passed to AssocQueryString must match the native ASSOCSTR numbering.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            FriendlyAppName = 4,
        }

        #endregion
    }
}
