/*
 * Code-behind for the measurement list: moving keyboard focus to it, selecting everything, and
 * passing the list's selection to the measurements view model.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Seldanor.View.Domain.Session;
using Seldanor.View.GUI.ViewModels;

namespace Seldanor.View.GUI.Views.MeasurementView
{
    public partial class MeasurementListControl : UserControl
    {
        public MeasurementListControl()
        {
            InitializeComponent();
        }

        public void SetFocusToList()
        {
            // The selected row's container exists only once it has been generated; when it does,
            // that row gets keyboard focus, otherwise the list itself does.
            var item = list.SelectedItem == null ? null : list.ItemContainerGenerator.ContainerFromItem(list.SelectedItem) as ListViewItem;
            if (item != null)
                Keyboard.Focus(item);
            else
                list.Focus();
        }

        public void SelectAll()
        {
            // Selecting all raises SelectionChanged, so the whole list becomes the session's
            // selection.
            list.SelectAll();
        }

        /// <summary>
        /// The list's several selected measurements go to the session as its selection.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as MeasurementsViewModel)?.SetSelectedMeasurements(list.SelectedItems.Cast<IMeasurement>().ToList());
        }
    }
}
