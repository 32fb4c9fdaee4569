/*
 * Keeps the workbook and worksheet combo boxes from losing their selection. It saves the last
 * valid index of each box. It restores both indexes whenever either box's current item changes, as
 * happens when the item lists are replaced. Opening the workbook list refreshes the spreadsheet
 * controller from the main window's view model first.
 */
using System;
using System.Windows.Controls;

namespace Seldanor.View.GUI.Views.Excel
{
    public partial class ExcelControl : UserControl
    {
        private int SelectedWorksheetIndex { get; set; }
        private int SelectedWorkbookIndex { get; set; }

        public ExcelControl()
        {
            InitializeComponent();

            // The chain runs right to left. The workbook box, then the worksheet box, become 0,
            // and that 0 is stored. The workbook index keeps its default of 0.
            SelectedWorksheetIndex = comboBoxWorksheets.SelectedIndex = comboBoxWorkbooks.SelectedIndex = 0;

            comboBoxWorkbooks.Items.CurrentChanged += ItemsOnCurrentChanged;
            comboBoxWorkbooks.SelectionChanged += ComboBoxWorkbooksOnSelectionChanged;
            comboBoxWorksheets.Items.CurrentChanged += ItemsOnCurrentChanged;
            comboBoxWorksheets.SelectionChanged += ComboBoxWorksheetsOnSelectionChanged;
        }

        private void ItemsOnCurrentChanged(object sender, EventArgs eventArgs)
        {
            // Both boxes are reset together, whichever collection raised the event.
            comboBoxWorksheets.SelectedIndex = SelectedWorksheetIndex;
            comboBoxWorkbooks.SelectedIndex = SelectedWorkbookIndex;
        }

        private void ComboBoxWorkbooksOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // -1 means nothing is selected, for example while items are cleared. Skipping it keeps
            // the last real index for the later restore.
            if (comboBoxWorkbooks.SelectedIndex == -1) return;
            SelectedWorkbookIndex = comboBoxWorkbooks.SelectedIndex;
        }

        private void ComboBoxWorksheetsOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (comboBoxWorksheets.SelectedIndex == -1) return;
            SelectedWorksheetIndex = comboBoxWorksheets.SelectedIndex;
        }

        private void OnWorkbookDropdownOpened(object sender, EventArgs e)
        {
            // The main window stays topmost only while the refresh runs, then drops back.
            System.Windows.Application.Current.MainWindow.Topmost = true;

            var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            var spreadsheetController = mainWindow.VmMainWindow.Domain.SpreadsheetController;
            spreadsheetController.Refresh(true);
             
            // The drop-down is forced open again after the refresh.
            comboBoxWorkbooks.IsDropDownOpen = true;

            System.Windows.Application.Current.MainWindow.Topmost = false;
        }
    }
}
