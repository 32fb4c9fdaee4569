/*
 * Stops the inner lists from consuming mouse-wheel scrolling. Each preview handler marks the wheel
 * event handled. It then raises a fresh MouseWheel event with the same device, time and delta on
 * its list, so that event bubbles to the containers around it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Seldanor.View.GUI.Views.MeasurementInformation
{
    public partial class MeasurementInformationControl : UserControl
    {
        private void ListViewPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking it handled keeps the list's own scrolling from acting on the original event.
            e.Handled = true;

            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                { RoutedEvent = MouseWheelEvent };
            // The new event starts at the list itself, so it travels outward, past any scroll
            // viewer inside the list.
            aboutList.RaiseEvent(eventArg);
        } 
        private void SettingsListPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                { RoutedEvent = MouseWheelEvent };
            settingsList.RaiseEvent(eventArg);
        }

        public MeasurementInformationControl()
        {
            InitializeComponent();
        }
    }
}
