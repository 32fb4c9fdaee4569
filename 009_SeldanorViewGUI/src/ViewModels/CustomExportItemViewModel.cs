/*
 * Wraps one export column item for a list UI. The label, key and static flag come from the wrapped
 * item, and selection means this very view model is in a collection shared with its siblings. Two
 * visibility properties raise change notifications only when their value changes. Clicks on the
 * plus/X command are only forwarded through PlusOrXButtonClick, so the owner decides whether to
 * add or remove the item. Sorting uses the item's SortCompareTo, and clones share the selection
 * collection and the click handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Seldanor.View.Domain.ExcelConnection;
using Seldanor.View.GUI.Utilities;

namespace Seldanor.View.GUI.ViewModels
{
    public class CustomExportItemViewModel : IComparable, ICloneable, INotifyPropertyChanged
    {
        private ICommand myPlusOrXButtonCommand;
        private readonly CustomExportItem myCustomExportItem;
        /// <summary>
        /// Shared with the owner; IsSelected reads it on each access.
        /// </summary>
        private readonly ObservableCollection<CustomExportItemViewModel> myColumnsToExport;
        private Visibility myVisibility;
        private Visibility myUnitVisibility;

        public event EventHandler PlusOrXButtonClick;

        public CustomExportItemViewModel(CustomExportItem customExportItem, ObservableCollection<CustomExportItemViewModel> columnsToExport)
        {
            myColumnsToExport = columnsToExport;
            myCustomExportItem = customExportItem;
            // Units start collapsed, while Visibility starts at the enum default, Visible.
            UnitVisibility = Visibility.Collapsed;
        }

        public string Label => myCustomExportItem.Label;

        public string Key => myCustomExportItem.Key;

        public bool IsStatic => CustomExportItemHelpers.IsStatic(myCustomExportItem);

        public Visibility UnitVisibility
        {
            get
            {
                return myUnitVisibility;
            }
            set
            {
                if (myUnitVisibility == value) return;

                myUnitVisibility = value;
                OnPropertyChanged(nameof(UnitVisibility));
            }
        }

        public Visibility Visibility
        {
            get
            {
                return myVisibility;
            }
            set
            {
                if (myVisibility == value) return;

                myVisibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        /// <summary>
        /// Contains uses Equals, which this class does not override, so a clone counts as selected
        /// only if the clone itself is in the collection.
        /// </summary>
        public bool IsSelected => myColumnsToExport.Contains(this);

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand PlusOrXButton => myPlusOrXButtonCommand ?? (myPlusOrXButtonCommand = new RelayCommand(ExecutePlusOrXButton, CanExecutePlusOrXButton));

        private static bool CanExecutePlusOrXButton(object obj)
        {
            return true;
        }

        private void ExecutePlusOrXButton(object obj)
        {
            // Raised with this view model as sender and null event args; the command can always
            // run.
            PlusOrXButtonClick?.Invoke(this, null);
        }

        public int CompareTo(object o)
        {
            // An argument of another type throws InvalidCastException, and a null argument fails
            // when its item is read.
            return myCustomExportItem.SortCompareTo(((CustomExportItemViewModel)o).myCustomExportItem);
        }

        public object Clone()
        {
            // The item is cloned, but the columns collection and the subscribed click handlers are
            // shared, so a click on the clone reaches the same listeners.
            return new CustomExportItemViewModel((CustomExportItem)myCustomExportItem.Clone(), myColumnsToExport)
            {
                PlusOrXButtonClick = this.PlusOrXButtonClick
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
