/*
 * Drives the code-behind of an instrument drop-down. It passes the button's data context to the
 * instrument list and the selected-instrument button, and sizes the list to the button when it
 * opens. A click on a "Search" item reopens the drop-down as it closes. Opening and closing are
 * reported through the main window's view model.
 */
using System.Windows;

using System.Windows.Input;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace Seldanor.View.GUI.Views.ConnectedSystems
{
    public partial class ConnectedSystemsControl
    {
        public bool KeepOpen { get; set; }
        public bool ApplicationDeactivated { get; set; }

        public ConnectedSystemsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Whenever the drop-down's context changes, both inner parts are given the same new value,
        /// so all of them bind to one object.
        /// </summary>
        private void DropDownButtonOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            mylistViewInstruments.DataContext = e.NewValue;
            myDropDownButtonSelectedInstrument.DataContext = e.NewValue;
        }

        private void DropDownButtonOnOpened(object sender, RoutedEventArgs e)
        {
            // Makes the list exactly as wide as the button it drops from.
            mylistViewInstruments.Width = ((DropDownButton) sender).ActualWidth;
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.VmMainWindow.InstrumentListOpened = true;
        }

        private void OnListItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                // The parameter must be non-null here. Only the exact text "Search" sets KeepOpen,
                // and any other item clears it.
                KeepOpen = ((Button)sender).CommandParameter.ToString().Equals("Search");
            }
        }

        private void DropDownButtonOnClosed(object sender, RoutedEventArgs e)
        {
            // Closing reopens the drop-down when the last item click asked to keep it open.
            myDropDownButton.IsOpen = KeepOpen;
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.VmMainWindow.InstrumentListOpened = false;
        }

        private void DropDownButtonOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press on the button clears the request, so its next close is not undone.
            KeepOpen = false;
        }
    }
}
