using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;
using Seldanor.View.GUI.Dialogs;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.Language;
using Seldanor.View.GUI.Properties;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// Keeps the list of spreadsheet export formats valid for the current instrument and pushes the
    /// selection into the spreadsheet controller. R1 gets only X2; other instruments get X2, XiView
    /// and Custom. Dispose detaches from the session's first-measurement event.
    /// </summary>
    public class ExcelExportFormatSelectionHelper : INotifyPropertyChanged, IDisposable
    {

        // Note: The ExcelExportFormatSelectionHelper must have it's own encapsulate the sessionController, spreadsheetController and instrumentController
        // -------- The class which will have this helper has store its own references for these controllers, but will not update them if aren't necessary
        // -------- The html exporter uses the same Session, Spreadsheet and Instrument controllers

        private ICommand myEditCustomExcelFormat;
        private readonly ISessionController mySessionController;
        private readonly ISpreadsheetController mySpreadsheetController;
        private IInstrumentController myInstrumentController;
        
        private ComboBoxItemExcelExportFormat mySavedExcelExportFormatSelectedState;
        private UnitsExcelExport mySavedUnitsExcelExportState;
        private IEnumerable<string> mySavedColumnsToExportKeysState;
        private ComboBoxItemExcelExportFormat myExcelExportFormatSelected;
        private List<ComboBoxItemExcelExportFormat> myExcelExportFormats;

        #region ctor
        public event PropertyChangedEventHandler PropertyChanged;

        public ExcelExportFormatSelectionHelper(ISessionController sessionController, ISpreadsheetController spreadsheetController, IInstrumentController instrumentController)
        {
            // The session controller is optional. Without it, formats are never rebuilt on a first
            // measurement and the full list is always used.
            if (sessionController != null)
                sessionController.FirstMeasurementAdded += SessionControllerOnFirstMeasurementAdded;
           
            mySessionController = sessionController;
            mySpreadsheetController = spreadsheetController;
            myInstrumentController = instrumentController;
            // Runs after the fields are set because it reads them. The initial selection also sets
            // the controller's export format and clears its export history.
            SetupExportFormats();
        }

        /// <summary>
        /// The first non-manual measurement can set the session's instrument type, so the list is
        /// rebuilt. Manual measurements leave it as is.
        /// </summary>
        private void SessionControllerOnFirstMeasurementAdded(IMeasurement measurement)
        {
            if (measurement.Type == MeasurementType.Manual)
                return;

               SetupExportFormats();
        }

        private void SetupExportFormats()
        {
            if (mySessionController != null && (myInstrumentController is Domain.InstrumentCommunication.R1.R1Controller || mySessionController?.InstrumentType == InstrumentType.R1))
                SetupR1ExportFormats();
            else
                SetupAllExportFormats();

            OnPropertyChanged(nameof(CanSelectFormat));
            OnPropertyChanged(nameof(CustomFormatIsVailable));
        }

        private void SetupAllExportFormats()
        {
            // The current choice is kept only if the previous list was the full one. Coming from
            // the single-entry R1 list or from no list, the saved setting is used instead. First
            // throws if the setting matches none of the three formats.
            ExcelExportFormat? selectedFormat = ExcelExportFormats?.Count > 1
                ? ExcelExportFormatSelected?.ExcelExportFormat
                : null;

            // A new list of new items is built each time, so the selection setter sees a new
            // object even for the same format. It then clears export history again and, for
            // Custom, reapplies the columns.
            ExcelExportFormats = AllExcelExportFormats;

            if (selectedFormat == null)
                selectedFormat = (ExcelExportFormat)Settings.Default.ExportFormat;


            ExcelExportFormatSelected = ExcelExportFormats.First(it => it.ExcelExportFormat == selectedFormat);
        }

        private void SetupR1ExportFormats()
        {
            ExcelExportFormats = new List<ComboBoxItemExcelExportFormat>
            {
                new ComboBoxItemExcelExportFormat(ExcelExportFormat.X2, Strings.X2Format)
            };

            // The old selection belongs to the old list, so it is swapped for the matching item in
            // the new list, or X2 if there is none.
            if (ExcelExportFormatSelected != null && ExcelExportFormats.Any(it => it.ExcelExportFormat == ExcelExportFormatSelected.ExcelExportFormat))
            {
                ExcelExportFormatSelected = ExcelExportFormats.First(it => it.ExcelExportFormat == ExcelExportFormatSelected.ExcelExportFormat);
            }
            else
                ExcelExportFormatSelected = ExcelExportFormats.First();
        }

        #endregion ctor

        #region public properties

        /// <summary>
        /// Returns Xi family excel format options (Xi, X2, Custom)
        /// </summary>
        public List<ComboBoxItemExcelExportFormat> AllExcelExportFormats =>
            new List<ComboBoxItemExcelExportFormat>
            {
                new ComboBoxItemExcelExportFormat(ExcelExportFormat.X2, Strings.X2Format),
                new ComboBoxItemExcelExportFormat(ExcelExportFormat.XiView, Strings.XiViewFormat),
                new ComboBoxItemExcelExportFormat(ExcelExportFormat.Custom, Strings.CustomFormat)
            };

        /// <summary>
        /// List of formats prefilled with formats valid for the current instrument
        /// </summary>
        public List<ComboBoxItemExcelExportFormat> ExcelExportFormats
        {
            get => myExcelExportFormats;
            private set
            {
                if (myExcelExportFormats == value)
                    return;

                myExcelExportFormats = value;
                OnPropertyChanged(nameof(ExcelExportFormats));
            }
        }

        public ICommand EditCustomExcelFormat => myEditCustomExcelFormat ??
                                                 (myEditCustomExcelFormat = new RelayCommand(
                                                     ExecuteEditCustomExcelFormat, CanExecuteEditCustomExcelFormat));

        private bool CanExecuteEditCustomExcelFormat(object obj)
        {
            return ExcelExportFormatSelected.ExcelExportFormat == ExcelExportFormat.Custom;
        }

        /// <summary>
        /// Applies the custom export columns without opening the editor window
        /// </summary>
        private void ExecuteEditCustomExcelFormatNoEdit()
        {
            // pass true for noEdit
            ExecuteEditCustomExcelFormat(true);
        }

        /// <summary>
        /// A boxed true applies the columns without showing the window. The command's own parameter
        /// is not a bool, so invoking the command opens the editor.
        /// </summary>
        private void ExecuteEditCustomExcelFormat(object obj)
        {
            bool noEdit = (obj is bool && (bool)obj);

            Boolean loadedFromSettings = false;

            CustomExportFormatViewModel exportFormatViewModel;

            var dynamicItems = myInstrumentController?.ParameterKeyNames;

            var dynamicExportItems = CustomExportItemHelpers.CreateCustomExportDynamicItems(dynamicItems, mySessionController?.Session);
            var exportItemList = dynamicExportItems.ToList();

            // pivot attempts to use custom export settings from file
            using (exportFormatViewModel =
                new CustomExportFormatViewModel(new ObservableCollection<CustomExportItem>(exportItemList)))
            {
                // Null means no columns are set yet, so the saved program settings are tried
                // instead, if there is a controller to take them.
                var exportItems = mySpreadsheetController?.ColumnsToExportKeys?.ToList();

                // Configuration from the program not the session
                if (exportItems == null && mySpreadsheetController != null)
                {
                    // Only this line depends on noEdit. The next line always runs, and in edit
                    // mode exportItems stays null, so the window opens with nothing preselected.
                    if (noEdit)
                        exportItems = new List<string>();

                        // Settings hold keys separated by ';', for example "A;B" gives two keys.
                        mySpreadsheetController.ColumnsToExportKeys = Settings.Default.ColumnsToExport.Split(';');
                    foreach (string key in mySpreadsheetController.ColumnsToExportKeys)
                    {
                        // Every saved key must be offered now. The first unknown key discards the
                        // saved columns and keeps the controller's units.
                        if (exportFormatViewModel.DynamicAvailable.Any(x => x.Key == key) ||
                            exportFormatViewModel.StaticAvailable.Any(x => x.Key == key))
                        {
                            if (noEdit)
                                exportItems.Add(key);
                        }
                        else // This happens the first time around
                        {
                            mySpreadsheetController.ColumnsToExportKeys = null;
                            exportFormatViewModel.UnitsExcelExport = mySpreadsheetController.UnitsExcelExport;
                            break;
                        }
                    }

                    // All keys were known, so the saved units are used too, and loadedFromSettings
                    // stops them being replaced below.
                    if (mySpreadsheetController.ColumnsToExportKeys != null)
                    {
                        loadedFromSettings = true;
                        exportFormatViewModel.UnitsExcelExport = (UnitsExcelExport)Settings.Default.UnitsExcelExport;
                    }   
                }

                // Actually populate then open window
                if (exportItems != null)
                {
                    if (!loadedFromSettings)
                    {
                        // A controller with no units (None) starts the editor at Defaults.
                        exportFormatViewModel.UnitsExcelExport = mySpreadsheetController.UnitsExcelExport ==
                                                                 UnitsExcelExport.None
                            ? UnitsExcelExport.Defaults
                            : mySpreadsheetController.UnitsExcelExport;
                    }

                    foreach (string columnsToExportKey in exportItems)
                    {
                        CustomExportItemViewModel item =
                            exportFormatViewModel.DynamicAvailable.FirstOrDefault(it => it.Key == columnsToExportKey);

                        // A matched dynamic item is cloned into the export list and hidden among
                        // the available ones so it cannot be added twice. Static items stay
                        // visible.
                        if (item != null)
                        // if the item was found in the dynamic items then add it to the columns to export
                        {
                            exportFormatViewModel.ColumnsToExport.Add((CustomExportItemViewModel)item.Clone());
                            item.Visibility = Visibility.Hidden;
                            continue;
                        }

                        // if not found in dynamic items - look in static items
                        item =
                             exportFormatViewModel.StaticAvailable.FirstOrDefault(it =>
                                it.Key == columnsToExportKey);

                        if (item != null)
                        {
                            exportFormatViewModel.ColumnsToExport.Add((CustomExportItemViewModel)item.Clone());
                        }
                    }
                }

                // Launch the window manually if editing the items
                if (!noEdit)
                { 
                    // Cancelling or closing the window leaves the controller unchanged.
                    if (new CustomExportFormatWindow(exportFormatViewModel, Application.Current.MainWindow).ShowDialog() != true)
                    {
                        return;
                    }
                }

                if (mySpreadsheetController == null)
                    return;

                mySpreadsheetController.UnitsExcelExport = exportFormatViewModel.UnitsExcelExport;
                // An empty selection is stored as an empty sequence rather than null, so the next
                // run does not fall back to the settings.
                mySpreadsheetController.ColumnsToExportKeys = exportFormatViewModel.ColumnsToExport.Count < 1
                   ? Enumerable.Empty<string>()
                   : exportFormatViewModel.ColumnsToExport.Select(it => it.Key);

                mySpreadsheetController.ClearExportHistory();
            }
        }

        

        /// <summary>
        /// This method should save the state of Excel export selection(s).
        ///
        /// This should be called when the Export Measurement to Excel button is clicked (not pressed).
        /// </summary>
        public void SaveExcelExportFormatSelectedState()
        {
            // The column keys are saved by reference, not copied.
            mySavedExcelExportFormatSelectedState = ExcelExportFormatSelected;

            if (mySpreadsheetController == null)
                return;

            mySavedUnitsExcelExportState = mySpreadsheetController.UnitsExcelExport;
            mySavedColumnsToExportKeysState = mySpreadsheetController.ColumnsToExportKeys;
        }

        /// <summary>
        /// Restore the state of the Excel export selection(s).
        ///
        /// This must be called when an exception occurs that prevents a spreadsheet from exporting correctly.
        /// 
        /// For example, if the With User Columns only Excel export format is selected and they have deleted the user's
        /// With User Column Excel export config. file, then the Export Measurement to Excel should gracefully close, restore
        /// a legal Excel export format, then re-export to Excel as expected.
        /// </summary>
        public void RestoreExcelExportFormatSelectedState()
        {
            // A null snapshot, present if Save was never called, is ignored by the setter.
            // Restoring the same item object does not reapply the export format.
            ExcelExportFormatSelected = mySavedExcelExportFormatSelectedState;

            if (mySpreadsheetController == null)
                return;

            mySpreadsheetController.UnitsExcelExport = mySavedUnitsExcelExportState;
            mySpreadsheetController.ColumnsToExportKeys = mySavedColumnsToExportKeysState;
        }

        public ComboBoxItemExcelExportFormat ExcelExportFormatSelected
        {
            get => myExcelExportFormatSelected;
            set
            {
                // Null and the same object are ignored, so the history is cleared only on a real
                // change.
                if (myExcelExportFormatSelected == value || value == null)
                    return;

                myExcelExportFormatSelected = value;

                if (mySpreadsheetController != null)
                {
                    mySpreadsheetController.ExportFormat = myExcelExportFormatSelected.ExcelExportFormat;
                    mySpreadsheetController.ClearExportHistory();
                }

                // Custom should have its default fields put into the session of spreadsheet controller
                if (myExcelExportFormatSelected.ExcelExportFormat == ExcelExportFormat.Custom && mySessionController != null)
                {
                    // Runs before the change notification, so listeners see the selection with its
                    // columns already applied.
                    ExecuteEditCustomExcelFormatNoEdit();
                }

                OnPropertyChanged(nameof(ExcelExportFormatSelected));
            }
        }
        /// <summary>
        /// True only for the full list; the R1 list has a single entry.
        /// </summary>
        public bool CanSelectFormat => ExcelExportFormats.Count > 1;

        public bool CustomFormatIsVailable => ExcelExportFormats.FirstOrDefault(item => item.ExcelExportFormat == ExcelExportFormat.Custom) != null;
        #endregion public properties

        /// <summary>
        /// Assigning always rebuilds the list, even with the same instance.
        /// </summary>
        public IInstrumentController InstrumentController
        {
            get => myInstrumentController;
            set
            {
                myInstrumentController = value;
                SetupExportFormats();
            }
        }

        

        #region methods
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion methods

        #region IDisposable
        public void Dispose()
        {
            if (mySessionController != null)
                mySessionController.FirstMeasurementAdded -= SessionControllerOnFirstMeasurementAdded;
        }
        #endregion IDisposable
    }
}
