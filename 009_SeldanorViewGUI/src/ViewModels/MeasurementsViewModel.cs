using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// The list of a session's measurements: what is shown, what is selected (handed to the session
    /// controller, which the chart and the information panel follow), deleting and exporting the selection.
    /// </summary>
    public sealed class MeasurementsViewModel : ViewModelBase
    {
        private readonly ExcelViewModel vmExcel;
        private IInstrumentController myInstrumentController;

        public MeasurementsViewModel(ISessionController sessionController, ExcelViewModel vmExcel, IInstrumentController instrumentController)
        {
            SessionController = sessionController;
            this.vmExcel = vmExcel;
            myInstrumentController = instrumentController;
            sessionController.PropertyChanged += SessionControllerOnPropertyChanged;
            sessionController.Session.PropertyChanged += SessionOnPropertyChanged;
            DeleteSelected = new RelayCommand(o => DeleteSelectedMeasurements(), o => SessionController.SelectedMeasurements.Count > 0);
            ExportSelectedToSpreadsheet = new RelayCommand(o => vmExcel.ExportMeasurements(SessionController.SelectedMeasurements.ToList()),
                o => vmExcel.Connected && SessionController.SelectedMeasurements.Count > 0);
        }

        public ISessionController SessionController { get; }

        public IInstrumentController InstrumentController
        {
            get => myInstrumentController;
            set
            {
                myInstrumentController = value;
                OnPropertyChanged(nameof(InstrumentController));
            }
        }

        public ObservableCollection<IMeasurement> Measurements => SessionController.Session.Measurements;

        public IMeasurement SelectedMeasurement
        {
            get => SessionController.SelectedMeasurement;
            set => SessionController.SelectedMeasurement = value;
        }

        public ICommand DeleteSelected { get; }

        public ICommand ExportSelectedToSpreadsheet { get; }

        public void SetSelectedMeasurements(IList<IMeasurement> measurements)
        {
            SessionController.SelectedMeasurements.Clear();
            foreach (var measurement in measurements)
                SessionController.SelectedMeasurements.Add(measurement);
        }

        public void DeleteSelectedMeasurements()
        {
            SessionController.RemoveMeasurements(SessionController.SelectedMeasurements.ToList());
        }

        private void SessionControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISessionController.SelectedMeasurement))
                OnPropertyChanged(nameof(SelectedMeasurement));
        }

        private void SessionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Measurements")
                OnPropertyChanged(nameof(Measurements));
        }
    }
}
