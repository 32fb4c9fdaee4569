/*
 * Presents a spreadsheet controller to the view. Connection state, workbooks and worksheets are
 * read straight from the controller, and its PropertyChanged events are passed on under the same
 * names. Each received measurement of type Measurement is exported at once while connected, after
 * the export format's selected state has been saved. If the controller then reports an error, that
 * saved state is restored and the error is shown. A completed controller task closes the progress
 * window. Dispose detaches every handler and also disposes the format selection, which this view
 * model therefore owns.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Seldanor.View.Domain;
using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.Language;
using WinForms = System.Windows.Forms;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// The live spreadsheet export of a session: connecting to the spreadsheet program, choosing the
    /// workbook, worksheet and format, and exporting each measurement as it arrives from the
    /// instrument while connected.
    /// </summary>
    public sealed class ExcelViewModel : ViewModelBase, IDisposable
    {
        private readonly ISpreadsheetController spreadsheetController;
        private readonly ISessionController sessionController;
        private bool instrumentX2Connected;

        public ExcelViewModel(IDomain domain, ISpreadsheetController spreadsheetController, ISessionController sessionController,
            ExcelExportFormatSelectionHelper formatSelection)
        {
            this.spreadsheetController = spreadsheetController;
            this.sessionController = sessionController;
            FormatSelection = formatSelection;

            spreadsheetController.PropertyChanged += SpreadsheetControllerOnPropertyChanged;
            spreadsheetController.TaskCompleted += SpreadsheetControllerOnTaskCompleted;
            spreadsheetController.ErrorOccurred += SpreadsheetControllerOnErrorOccurred;
            sessionController.MeasurementReceivedFromInstrument += SessionControllerOnMeasurementReceivedFromInstrument;

            // The command has no predicate, so Connect stays enabled whatever the connection
            // state.
            Connect = new RelayCommand(o => spreadsheetController.Connect());
        }

        public ExcelExportFormatSelectionHelper FormatSelection { get; }

        public ICommand Connect { get; }

        public bool Connected => spreadsheetController.Connected;

        public ReadOnlyCollection<string> Workbooks => spreadsheetController.Workbooks;

        public ReadOnlyCollection<string> Worksheets => spreadsheetController.Worksheets;

        public string SelectedWorkbook
        {
            get => spreadsheetController.SelectedWorkbook;
            set
            {
                // A null from the binding is dropped, so the controller keeps its current
                // workbook.
                if (value != null)
                    spreadsheetController.SelectedWorkbook = value;
            }
        }

        public string SelectedWorksheet
        {
            get => spreadsheetController.SelectedWorksheet;
            set
            {
                // As with the workbook, a null selection is dropped.
                if (value != null)
                    spreadsheetController.SelectedWorksheet = value;
            }
        }

        public IInstrumentController InstrumentController
        {
            // The instrument controller is held by the format selection; this property only
            // forwards to it.
            get => FormatSelection.InstrumentController;
            set => FormatSelection.InstrumentController = value;
        }

        public bool InstrumentX2Connected
        {
            get => instrumentX2Connected;
            set
            {
                instrumentX2Connected = value;
                OnPropertyChanged(nameof(InstrumentX2Connected));
            }
        }

        private void SessionControllerOnMeasurementReceivedFromInstrument(IMeasurement measurement)
        {
            // Nothing is exported while disconnected, and readings whose type is not
            // MeasurementType.Measurement are skipped.
            if (!Connected || measurement.Type != MeasurementType.Measurement)
                return;

            // Saving first gives the error handler a state to restore if this export fails.
            FormatSelection.SaveExcelExportFormatSelectedState();
            // One measurement is exported per call, together with the current session.
            spreadsheetController.ExportMeasurements(new[] { measurement }, sessionController.Session);
        }

        private void SpreadsheetControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Where the controller's property names match these properties, such as Connected,
            // Workbooks or SelectedWorksheet, the bindings re-read them through to the controller.
            OnPropertyChanged(e.PropertyName);
        }

        private static void SpreadsheetControllerOnTaskCompleted()
        {
            ProgressManager.Close();
        }

        /// <summary>
        /// A failed export gets the format chosen before it back, and is told.
        /// </summary>
        private void SpreadsheetControllerOnErrorOccurred(Exception exception, string message)
        {
            FormatSelection.RestoreExcelExportFormatSelectedState();
            MainWindowViewModel.ErrorOccurred(exception, message);
        }

        public void Dispose()
        {
            spreadsheetController.PropertyChanged -= SpreadsheetControllerOnPropertyChanged;
            spreadsheetController.TaskCompleted -= SpreadsheetControllerOnTaskCompleted;
            spreadsheetController.ErrorOccurred -= SpreadsheetControllerOnErrorOccurred;
            sessionController.MeasurementReceivedFromInstrument -= SessionControllerOnMeasurementReceivedFromInstrument;
            FormatSelection.Dispose();
        }
    }
}
