/*
 * Builds one view model per export item, sorts them, and splits them into offered measurement
 * values (not static) and offered fixed columns (static). Every item feeds the same click handler,
 * which decides by membership in ColumnsToExport whether to remove a chosen column or to copy an
 * offered one into the chosen list. The units setter raises its change so the view updates.
 * Dispose detaches that handler from the items in all three lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Seldanor.View.Domain.ExcelConnection;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// The custom export format editor: the columns on offer (measurement values and fixed columns),
    /// the columns chosen, in order, and the units. "+" on an offered column adds a copy of it to the
    /// chosen ones, hiding an offered measurement value; "x" on a chosen column removes it again.
    /// </summary>
    public sealed class CustomExportFormatViewModel : ViewModelBase, IDisposable
    {
        private UnitsExcelExport myUnitsExcelExport;

        public CustomExportFormatViewModel(ObservableCollection<CustomExportItem> items)
        {
            ColumnsToExport = new ObservableCollection<CustomExportItemViewModel>();
            // Each item view model is handed ColumnsToExport, and the sort uses the item view
            // models' own ordering, so both offered lists come out in that order.
            var all = items.Select(it => new CustomExportItemViewModel(it, ColumnsToExport)).OrderBy(it => it).ToList();
            DynamicAvailable = new ObservableCollection<CustomExportItemViewModel>(all.Where(it => !it.IsStatic));
            StaticAvailable = new ObservableCollection<CustomExportItemViewModel>(all.Where(it => it.IsStatic));
            foreach (var item in all)
                item.PlusOrXButtonClick += ItemOnPlusOrXButtonClick;
        }

        public ObservableCollection<CustomExportItemViewModel> DynamicAvailable { get; }

        public ObservableCollection<CustomExportItemViewModel> StaticAvailable { get; }

        public ObservableCollection<CustomExportItemViewModel> ColumnsToExport { get; }

        public IEnumerable<UnitsExcelExport> UnitsChoices => Enum.GetValues(typeof(UnitsExcelExport)).Cast<UnitsExcelExport>();

        public UnitsExcelExport UnitsExcelExport
        {
            get => myUnitsExcelExport;
            set
            {
                myUnitsExcelExport = value;
                OnPropertyChanged(nameof(UnitsExcelExport));
            }
        }

        private void ItemOnPlusOrXButtonClick(object sender, EventArgs e)
        {
            var item = (CustomExportItemViewModel)sender;
            // Membership in ColumnsToExport is what tells an x click on a chosen column from a +
            // click on an offered one.
            if (ColumnsToExport.Contains(item))
            {
                ColumnsToExport.Remove(item);
                // The chosen column is a separate copy, so its offered measurement value is found
                // by Key; fixed columns are not looked up because they are never hidden.
                var offered = DynamicAvailable.FirstOrDefault(it => it.Key == item.Key);
                if (offered != null)
                    offered.Visibility = Visibility.Visible;
                return;
            }

            // A copy is added so the offered item stays in its list; a fixed column can be chosen
            // again and again, while a measurement value is hidden after one choice.
            ColumnsToExport.Add((CustomExportItemViewModel)item.Clone());
            if (!item.IsStatic)
                item.Visibility = Visibility.Hidden;
        }

        public void Dispose()
        {
            foreach (var item in DynamicAvailable.Concat(StaticAvailable).Concat(ColumnsToExport))
                item.PlusOrXButtonClick -= ItemOnPlusOrXButtonClick;
        }
    }
}
