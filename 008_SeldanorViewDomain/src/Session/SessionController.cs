/*
 * Holds one session's measurements, the selected ones, the value-key columns, the file name and
 * the instrument, and tells the window of changes. Measurements come in through AddMeasurement. It
 * drops an earlier unfinished entry with the same id, extends the columns, and then inserts the
 * new entry in date order through InsertOneMeasurement, which also selects it unless BulkMode is
 * set. Adding, removing, clearing and selecting run through the dispatcher, and so do the
 * SessionDirty notifications. Connecting an instrument is handed to the callback given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Utilities;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// Changes to the measurements, and the events the window answers with dialogs, run on the
    /// window's dispatcher, since measurements arrive on the instrument's and the workers' threads.
    /// </summary>
    public sealed class SessionController : ISessionController
    {
        /// <summary>
        /// Every change to the measurements and the selection goes through this, so collection
        /// events reach the window on its own thread.
        /// </summary>
        private readonly DomainDispatcher dispatcher;
        /// <summary>
        /// Receives this controller with the name and connection type; when it is null,
        /// ConnectInstrument does nothing.
        /// </summary>
        private readonly Action<SessionController, string, ConnectionType> connectInstrument;
        /// <summary>
        /// Distinct value keys in display order; it only grows until ClearMeassurements empties it.
        /// </summary>
        private readonly List<string> columns = new List<string>();
        private string fileName;
        private bool sessionDirty;
        private bool bulkMode;
        private IInstrumentController instrumentController;
        private IMeasurement selectedMeasurement;

        public SessionController(DomainDispatcher dispatcher, ISpreadsheetController spreadsheetController,
            Action<SessionController, string, ConnectionType> connectInstrument)
        {
            this.dispatcher = dispatcher;
            SpreadsheetController = spreadsheetController;
            this.connectInstrument = connectInstrument;
            // A removal that leaves one measurement carries no new items, so only an add that
            // brings the count to one raises FirstMeasurementAdded.
            Session.Measurements.CollectionChanged += (sender, args) =>
            {
                if (Session.Measurements.Count == 1 && args.NewItems != null)
                {
                    FirstMeasurementAdded?.Invoke(Session.Measurements[0]);
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action SessionDirtyChanged;
        public event Action<IMeasurement> MeasurementReceivedFromInstrument;
        public event Action<IMeasurement> IncompleteMeasurementRemovedAtDisconnect;
        public event Action<IMeasurement> FirstMeasurementAdded;

        /// <summary>
        /// A fresh GUID for each controller, so two controllers never share an id.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString();
        public Session Session { get; } = new Session();
        public ISpreadsheetController SpreadsheetController { get; }
        public ObservableCollection<IMeasurement> SelectedMeasurements { get; } = new ObservableCollection<IMeasurement>();
        /// <summary>
        /// A read-only view over the live list, so a reader sees columns added later.
        /// </summary>
        public ReadOnlyCollection<string> Columns => columns.AsReadOnly();
        public bool ColumnLoaded { get; private set; }

        public string FileName
        {
            get => fileName;
            set { fileName = value; OnPropertyChanged(nameof(FileName)); }
        }

        public bool SessionDirty
        {
            get => sessionDirty;
            set
            {
                // Only a real change notifies, so each completed measurement setting it to true
                // raises the events just once.
                if (sessionDirty == value)
                {
                    return;
                }
                sessionDirty = value;
                // Handlers may show dialogs, so they run on the window's thread even when the flag
                // is set from a worker.
                dispatcher.Invoke(() =>
                {
                    OnPropertyChanged(nameof(SessionDirty));
                    SessionDirtyChanged?.Invoke();
                });
            }
        }

        public bool BulkMode
        {
            get => bulkMode;
            set { bulkMode = value; OnPropertyChanged(nameof(BulkMode)); }
        }

        public IInstrumentController InstrumentController
        {
            get => instrumentController;
            set
            {
                if (instrumentController == value)
                {
                    return;
                }
                instrumentController = value;
                OnPropertyChanged(nameof(InstrumentController));
                // InstrumentType is derived from the controller, so bindings to it must refresh as
                // well.
                OnPropertyChanged(nameof(InstrumentType));
            }
        }

        /// <summary>
        /// With no instrument, the type comes from the first measurement's detector key; an empty
        /// session passes a null key to the handler.
        /// </summary>
        public InstrumentType InstrumentType => InstrumentController?.InstrumentType ??
            InstrumentTypeHandler.GetInstrumentTypeFromDetectorKey(Session.Measurements.FirstOrDefault()?.DetectorKey);

        public IMeasurement SelectedMeasurement
        {
            get => selectedMeasurement;
            set { selectedMeasurement = value; OnPropertyChanged(nameof(SelectedMeasurement)); }
        }

        /// <summary>
        /// Builds a new Image from the stored bytes on every read, and returns null for a detector
        /// without an icon.
        /// </summary>
        public Image this[string detectorKey] =>
            Session.HasDetectorIcon(detectorKey) ? Image.FromStream(new MemoryStream(Session.DetectorIcons[detectorKey].Icon)) : null;

        /// <summary>
        /// Adds a measurement; one that is still in progress is replaced when its next state arrives.
        /// </summary>
        public void AddMeasurement(IMeasurement measurement, bool fromInstrument)
        {
            // Null and Empty measurements are dropped before anything touches the session.
            if (measurement == null || measurement.Type == MeasurementType.Empty)
            {
                return;
            }
            dispatcher.Invoke(() =>
            {
                // An entry in progress is replaced by its next state. For example, a Progressed
                // entry with id "7" is removed when a Completed "7" arrives. ToList takes a
                // snapshot, so removing does not disturb the enumeration.
                foreach (var old in Session.Measurements.Where(it => it.Id == measurement.Id && it.Type != MeasurementType.Completed).ToList())
                {
                    Session.Measurements.Remove(old);
                }
                // The columns grow before the insert, so the new row already has columns for its
                // keys.
                CreateColumns(new[] { measurement });
                InsertOneMeasurement(measurement);
                // Only a finished measurement makes the session dirty; entries in progress leave
                // it as it was.
                if (measurement.Type == MeasurementType.Completed)
                {
                    SessionDirty = true;
                }
                if (fromInstrument)
                {
                    MeasurementReceivedFromInstrument?.Invoke(measurement);
                }
            });
        }

        /// <summary>
        /// Inserts the measurement in date order; outside bulk mode it becomes the selected one.
        /// </summary>
        public void InsertOneMeasurement(IMeasurement measurement)
        {
            dispatcher.Invoke(() =>
            {
                // Walks back from the end to the slot after the last entry that is not later. For
                // times 10:00, 10:05 and 10:10, a 10:07 entry stops at index 2. An entry with an
                // equal time goes after the existing ones.
                var index = Session.Measurements.Count;
                while (index > 0 && Session.Measurements[index - 1].DateTime > measurement.DateTime)
                {
                    index--;
                }
                Session.Measurements.Insert(index, measurement);
                if (!BulkMode)
                {
                    SelectAnotherMeasurement(measurement);
                }
            });
        }

        public void RemoveMeasurements(IEnumerable<IMeasurement> measurements)
        {
            dispatcher.Invoke(() =>
            {
                // The snapshot lets the caller pass SelectedMeasurements itself, which
                // RemoveMeasurement edits while the loop runs.
                foreach (var measurement in measurements.ToList())
                {
                    RemoveMeasurement(measurement);
                }
                // The session is marked dirty even when the list was empty or nothing in it was
                // found.
                SessionDirty = true;
            });
        }

        /// <summary>
        /// This is not dispatched itself; its callers already run it inside dispatcher.Invoke.
        /// </summary>
        private void RemoveMeasurement(IMeasurement measurement)
        {
            Session.Measurements.Remove(measurement);
            SelectedMeasurements.Remove(measurement);
            if (SelectedMeasurement == measurement)
            {
                SelectedMeasurement = null;
            }
        }

        public void ClearMeassurements()
        {
            dispatcher.Invoke(() =>
            {
                SelectedMeasurements.Clear();
                SelectedMeasurement = null;
                Session.Measurements.Clear();
                columns.Clear();
                ColumnLoaded = false;
            });
        }

        /// <summary>
        /// Removes the last measurement when it is still in progress, and tells so. The session stays
        /// as dirty as it was, since an entry in progress never made it dirty.
        /// </summary>
        public void RemoveLastIncompleteMeasurement()
        {
            dispatcher.Invoke(() =>
            {
                // The check is on the last entry by date position, not on the one received last.
                var last = Session.Measurements.LastOrDefault();
                if (last == null || last.Type != MeasurementType.Progressed)
                {
                    return;
                }
                RemoveMeasurement(last);
                // The event is raised after the removal, so handlers see the session without the
                // entry.
                IncompleteMeasurementRemovedAtDisconnect?.Invoke(last);
            });
        }

        public void SelectAnotherMeasurement(IMeasurement measurement)
        {
            dispatcher.Invoke(() =>
            {
                // Selection becomes a single item, or nothing for null, and SelectedMeasurement
                // mirrors it.
                SelectedMeasurements.Clear();
                if (measurement != null)
                {
                    SelectedMeasurements.Add(measurement);
                }
                SelectedMeasurement = measurement;
            });
        }

        /// <summary>
        /// The columns are the value keys of the detectors' panel layouts, then any other value key
        /// of the measurements.
        /// </summary>
        public void CreateColumns(IEnumerable<IMeasurement> measurements)
        {
            // Existing columns keep their order and Distinct drops repeats, so new keys only
            // append. For example, [Dose, Time] plus [Dose, kV] gives [Dose, Time, kV]. This runs
            // on the caller's thread.
            var keys = columns.Concat(X2FormatRowLogic.GetValueKeys(measurements, Session)).Distinct().ToList();
            columns.Clear();
            columns.AddRange(keys);
            ColumnLoaded = true;
            OnPropertyChanged(nameof(Columns));
        }

        public void AddPanelLayout(PanelLayout panelLayout)
        {
            // The first layout for a detector key wins; later ones for the same key are ignored.
            if (panelLayout != null && !Session.HasPanelLayout(panelLayout.DetectorKey))
            {
                Session.PanelLayouts.Add(panelLayout);
            }
        }

        public void AddIcon(byte[] icon, string detectorKey)
        {
            if (icon == null)
            {
                return;
            }
            Session.AddDetectorIcon(new Detector { Key = detectorKey, Icon = icon });
            // "Item[]" is the property name WPF bindings listen to for an indexer, so icon
            // bindings re-read this[detectorKey].
            OnPropertyChanged("Item[]");
        }

        public void SessionSavedAs(string fileName)
        {
            // Only the name changes here; SessionDirty keeps its value.
            FileName = fileName;
        }

        public void ConnectInstrument(string name, ConnectionType connectionType)
        {
            connectInstrument?.Invoke(this, name, connectionType);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
