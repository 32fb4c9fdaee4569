using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.InstrumentCommunication;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// Keeps one session: its measurements and their selection, its file, its instrument.
    /// </summary>
    public interface ISessionController : INotifyPropertyChanged
    {
        string Id { get; }
        Session Session { get; }
        string FileName { get; set; }
        bool SessionDirty { get; set; }
        /// <summary>True while many measurements are inserted at once; inserts then select nothing.</summary>
        bool BulkMode { get; set; }
        /// <summary>The value keys shown as columns, in order.</summary>
        ReadOnlyCollection<string> Columns { get; }
        bool ColumnLoaded { get; }
        IInstrumentController InstrumentController { get; set; }
        ISpreadsheetController SpreadsheetController { get; }
        InstrumentType InstrumentType { get; }
        IMeasurement SelectedMeasurement { get; set; }
        ObservableCollection<IMeasurement> SelectedMeasurements { get; }
        /// <summary>The icon of the given detector, or null.</summary>
        Image this[string detectorKey] { get; }

        event Action SessionDirtyChanged;
        event Action<IMeasurement> MeasurementReceivedFromInstrument;
        event Action<IMeasurement> IncompleteMeasurementRemovedAtDisconnect;
        event Action<IMeasurement> FirstMeasurementAdded;

        void AddMeasurement(IMeasurement measurement, bool fromInstrument);
        void InsertOneMeasurement(IMeasurement measurement);
        void RemoveMeasurements(IEnumerable<IMeasurement> measurements);
        void ClearMeassurements();
        void RemoveLastIncompleteMeasurement();
        void SelectAnotherMeasurement(IMeasurement measurement);
        void CreateColumns(IEnumerable<IMeasurement> measurements);
        void AddPanelLayout(PanelLayout panelLayout);
        void AddIcon(byte[] icon, string detectorKey);
        void SessionSavedAs(string fileName);
        void ConnectInstrument(string name, ConnectionType connectionType);
    }
}
