using System;
using System.Windows;
using System.Windows.Forms;
using Seldanor.View.Domain;
using Seldanor.View.Domain.Session;
using Seldanor.View.Domain.Utilities;
using Seldanor.View.GUI.Dialogs;
using Seldanor.View.GUI.Dialogs.CustomMessageBox;
using Seldanor.View.GUI.Dialogs.SelvoDorConnection;
using Seldanor.View.GUI.ViewModels;
using Application = System.Windows.Application;

namespace Seldanor.View.GUI.Utilities
{
    /// <summary>
    /// Opens the program's dialogs and message boxes, on the UI thread whichever thread asks.
    /// </summary>
    public static class DialogManager
    {
        private static ErrorListWindow errorListWindow;

        /// <summary>
        /// The text of the error shown last in the error list window; empty when it is closed.
        /// </summary>
        public static string CurrentRsViewErrorText => errorListWindow?.CurrentText ?? string.Empty;

        private static Window MainWindow => Application.Current?.MainWindow;

        /// <summary>
        /// Centres a dialog over its owner while the owner is shown; otherwise it opens where Windows puts it.
        /// </summary>
        internal static void CenterOver(Window window, Window owner)
        {
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private static IDomain Domain => (MainWindow as MainWindow)?.VmMainWindow?.Domain;

        public static CustomDialogResult ShowCustomMessageBox(string message, MessageBoxButtons buttons)
        {
            return ShowCustomMessageBox(message, AssemblyInfoRetriever.Title, buttons);
        }

        public static CustomDialogResult ShowCustomMessageBox(string message, string caption, MessageBoxButtons buttons)
        {
            return ShowCustomMessageBox(message, caption, buttons, null, false, null);
        }

        public static CustomDialogResult ShowCustomMessageBox(string message, string caption, MessageBoxButtons buttons,
            string[] buttonTexts, bool topmost, SignalClose signalClose)
        {
            return OnUiThread(() =>
            {
                var window = new CustomMessageBoxWindow(message, caption, buttons, buttonTexts, topmost, signalClose);
                window.ShowDialog();
                return window.Result;
            });
        }

        /// <summary>
        /// Tells where the logs and the instruments' log archives were saved, to be sent with a report.
        /// </summary>
        public static void ShowErrorReportWindow()
        {
            ShowCustomMessageBox("The program's log and the logs of the connected instruments are saved in "
                + AssemblyInfoRetriever.GetUserStoragePath() + ". Send them with a description of the error.",
                "Error report", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Modal: returns when the window is closed.
        /// </summary>
        public static void ShowUpdateNotificationWindow(UpdateNotificationViewModel viewModel)
        {
            OnUiThread(() => new UpdateNotificationWindow(viewModel, MainWindow).ShowDialog());
        }

        public static void ShowMeasurementBrowser(bool selectInstrumentControllerEnabled)
        {
            new MeasurementBrowserWindow(Domain, selectInstrumentControllerEnabled, MainWindow).ShowDialog();
        }

        /// <param name="showSensorSettings">Opens the window on the sensor's settings.</param>
        public static void ShowSettingsWindow(bool showSensorSettings)
        {
            new SettingsWindow(Domain, showSensorSettings, MainWindow).ShowDialog();
        }

        /// <summary>
        /// Shows an instrument's error in the error list window, which stays open beside the main window.
        /// </summary>
        public static void ShowRsViewError(string instrumentName, string text, SessionViewModel sessionViewModel, bool activate)
        {
            OnUiThread(() =>
            {
                if (errorListWindow == null)
                {
                    errorListWindow = new ErrorListWindow(MainWindow);
                    errorListWindow.Closed += (s, e) => errorListWindow = null;
                    errorListWindow.Show();
                }

                var session = sessionViewModel?.Header;
                errorListWindow.Add(string.IsNullOrEmpty(session) ? instrumentName : $"{instrumentName} ({session})", text);
                if (activate)
                    errorListWindow.Activate();
                return true;
            });
        }

        public static void CloseErrorListWindow()
        {
            OnUiThread(() =>
            {
                errorListWindow?.Close();
                return true;
            });
        }

        /// <summary>
        /// Tells of an error that the instrument reported with a measurement.
        /// </summary>
        public static void ShowGlobalErrorWindow(IMeasurement measurement, ISessionController sessionController)
        {
            var instrument = sessionController?.InstrumentController?.DisplayName;
            ShowRsViewError(string.IsNullOrEmpty(instrument) ? AssemblyInfoRetriever.Title : instrument,
                $"{measurement.DateTime}: {measurement.ErrorName}", null, true);
        }

        private static T OnUiThread<T>(Func<T> show)
        {
            var dispatcher = Application.Current.Dispatcher;
            return dispatcher.CheckAccess() ? show() : (T)dispatcher.Invoke(show);
        }
    }
}
