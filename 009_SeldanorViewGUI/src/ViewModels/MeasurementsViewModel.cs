/*
 * Exposes the session controller's measurements and selection to the list view, reading through to
 * the controller instead of keeping copies. A single selection goes straight to the controller's
 * SelectedMeasurement, and a multiple selection replaces its SelectedMeasurements. Change events
 * from the controller and its session are raised again as this view model's own, so the bindings
 * re-read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// The list of a session's measurements: what is shown, what is selected (handed to the session
    /// controller, which the chart and the information panel follow), and deleting the selection.
    /// </summary>
    public sealed class MeasurementsViewModel : ViewModelBase
    {
        public MeasurementsViewModel(ISessionController sessionController, ExcelViewModel vmExcel, IInstrumentController instrumentController)
        {
            SessionController = sessionController;
            InstrumentController = instrumentController;
            sessionController.PropertyChanged += SessionControllerOnPropertyChanged;
            // The handler is attached to the session that is current at construction.
            sessionController.Session.PropertyChanged += SessionOnPropertyChanged;
        }

        public ISessionController SessionController { get; }

        public IInstrumentController InstrumentController { get; set; }

        public ObservableCollection<IMeasurement> Measurements => SessionController.Session.Measurements;

        public IMeasurement SelectedMeasurement
        {
            get => SessionController.SelectedMeasurement;
            set => SessionController.SelectedMeasurement = value;
        }

        public void SetSelectedMeasurements(IList<IMeasurement> measurements)
        {
            // Clearing first makes the given list the whole new selection; an empty list leaves
            // nothing selected.
            SessionController.SelectedMeasurements.Clear();
            foreach (var measurement in measurements)
                SessionController.SelectedMeasurements.Add(measurement);
        }

        public void DeleteSelectedMeasurements()
        {
            // ToList hands RemoveMeasurements a fixed copy, so the removal does not rely on the
            // selection collection staying unchanged while it runs.
            SessionController.RemoveMeasurements(SessionController.SelectedMeasurements.ToList());
        }

        private void SessionControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISessionController.SelectedMeasurement))
                OnPropertyChanged(nameof(SelectedMeasurement));
        }

        private void SessionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the session's Measurements property re-raises the list; items added
            // to the collection notify through the ObservableCollection itself.
            if (e.PropertyName == "Measurements")
                OnPropertyChanged(nameof(Measurements));
        }
    }
}
