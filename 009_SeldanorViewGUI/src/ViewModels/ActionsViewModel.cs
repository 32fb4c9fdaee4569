/*
 * Presents the actions of one sensor, picked by SensorKey, as a main action button plus an
 * optional zero-adjust button. Each change to the connections view model's ProbeStatus collection
 * re-reads that sensor's actions into three cached fields and raises change notifications for
 * every derived property. The commands then send the cached action's key to the instrument
 * controller. Zero adjust goes through a dialog when a zero-reset action also exists. Dispose must
 * be called to detach the collection handler.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.GUI.Dialogs;
using Seldanor.View.GUI.Utilities;
using Seldanor.View.Language;

using Application = System.Windows.Application;
using Strings = Seldanor.View.Language.Strings;

namespace Seldanor.View.GUI.ViewModels
{
    public sealed class ActionsViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Main action: the first of this sensor's actions whose key is neither ZeroAdjust nor
        /// ZeroReset; null when there is none.
        /// </summary>
        private SensorAction currentSensorAction;
        private SensorAction currentZeroAdjustAction;
        private SensorAction currentZeroResetAction;

        /// <summary>
        /// Source of both ProbeStatus events and InstrumentController; InstrumentController is read
        /// through it on each access rather than cached here.
        /// </summary>
        private ConnectionsViewModel myConnectionsViewModel;

        public ICommand DoSensorAction
        {
            get;
        }

        /// <summary>
        /// Key for the sensor hosting this action
        /// 
        /// This is needed to switch on the correct action
        /// </summary>
        public string SensorKey
        {
            get;
        }

        /// <summary>
        /// A reference to the instrument control interface.
        /// </summary>
        public IInstrumentController InstrumentController => myConnectionsViewModel.InstrumentController;

        public ActionsViewModel(ConnectionsViewModel connectionsViewModel, string sensorKey)
        {
            myConnectionsViewModel = connectionsViewModel;
            SensorKey = sensorKey;

            DoSensorAction = new RelayCommand(DoSensorActionExecuted, DoSensorActionCanExecute);
            ZeroAdjust = new RelayCommand(ZeroAdjustExecuted);

            // The three cached actions stay null until this event first fires, so every derived
            // property reads as empty or false until then.
            connectionsViewModel.ProbeStatus.CollectionChanged += ProbeStatusCollectionChanged;
        }

        /// <summary>
        /// Re-resolves the probe whose Key equals SensorKey on each collection change; if the
        /// controller or probe is missing, all three fields become null. Example: actions
        /// ZeroAdjust, Store, ZeroReset give the zero-adjust field, Store as main action, and the
        /// zero-reset field.
        /// </summary>
        private void ProbeStatusCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // zero adjust sensor action
            currentZeroAdjustAction =
                InstrumentController?.ProbeStatus.FirstOrDefault(x => x.Key == SensorKey)?.Actions.FirstOrDefault(
                    action => action.Key == "ZeroAdjust");
            currentZeroResetAction =
                InstrumentController?.ProbeStatus.FirstOrDefault(x => x.Key == SensorKey)?.Actions.FirstOrDefault(
                    action => action.Key == "ZeroReset");

            // action sensor action
            currentSensorAction = InstrumentController?.ProbeStatus.FirstOrDefault(x => x.Key == SensorKey)?.Actions
                .FirstOrDefault(action => (action.Key != "ZeroAdjust" && action.Key != "ZeroReset"));

            // Names are passed as strings, so renaming one of these properties means updating this
            // list, or views reading it stop refreshing.
            OnPropertyChanged("ActionsEnabled");
            OnPropertyChanged("ActionImage");
            OnPropertyChanged("UseRedStyle");
            OnPropertyChanged("ShowActionImage");
            OnPropertyChanged("ActionText");
            OnPropertyChanged("ZeroAdjustEnabled");
            OnPropertyChanged("ShouldShowZeroAdjustmentButton");
            OnPropertyChanged("ToolTip");
            // ControlVisible compares a nullable count, so a missing controller or probe gives
            // null > 0, which is false.
            OnPropertyChanged("ControlVisible");
            OnPropertyChanged("DataContext");
        }

        private void DoSensorActionExecuted(object o)
        {
            string command = currentSensorAction.Key;

            // Exceptions from any command are caught; only a failed Store shows a message box,
            // other failures pass silently.
            try
            {
                InstrumentController.PerformAction(currentSensorAction.SensorKey, command);
            } catch
            {
                if (command == "Store")
                {
                    DialogManager.ShowCustomMessageBox(
                       Strings.ActionControl_ErrorMessage,
                       Strings.ActionControl_Button_StoreMeasurement,
                       MessageBoxButtons.OK);
                } 
            }
        }

        /// <summary>
        /// The command never disables itself; action availability is exposed separately through
        /// ActionsEnabled.
        /// </summary>
        private static bool DoSensorActionCanExecute(object o)
        {
            return true;
        }


        public ICommand ZeroAdjust { get; }

        /// <summary>
        /// Called when the command has been invoked
        /// </summary>
        private void ZeroAdjustExecuted(object o)
        {
            if (currentZeroAdjustAction == null)
                return;

            // With no zero-reset action there is nothing to choose, so zero adjust runs directly
            // without the dialog; this call is outside the try, so its exceptions leave this
            // method.
            if (currentZeroResetAction == null)
            {
                InstrumentController.PerformAction(currentZeroAdjustAction.SensorKey, "ZeroAdjust");
            }
            else
            {
                // ShowDialog blocks until the dialog closes; the selection is read afterward, and
                // None or Cancel send nothing.
                var zeroAdjustDialog = new ZeroAdjustDialog(Application.Current.MainWindow);
                zeroAdjustDialog.ShowDialog();

                try
                {
                    switch (zeroAdjustDialog.DialogSelection)
                    {
                        case ZeroAdjustSelection.None:
                        case ZeroAdjustSelection.Cancel:
                            break;

                        case ZeroAdjustSelection.ZeroAdjust:
                            InstrumentController.PerformAction(currentZeroAdjustAction.SensorKey, "ZeroAdjust");
                            break;

                        case ZeroAdjustSelection.ZeroReset:
                            // Both choices use the zero-adjust action's SensorKey; only the
                            // command key differs.
                            InstrumentController.PerformAction(currentZeroAdjustAction.SensorKey, "ZeroReset");

                            break;
                    }
                } catch (Exception ex)
                {
                    // Failures from the chosen command show the exception message instead of
                    // propagating.
                    DialogManager.ShowCustomMessageBox(ex.Message,MessageBoxButtons.OK);
                }
                
            }
        }

        /// <summary>
        /// True if the action control should be visible
        /// </summary>
        public bool ControlVisible => InstrumentController?.ProbeStatus.FirstOrDefault(x => x.Key == SensorKey)?.Actions.Count > 0;

        /// <summary>
        /// True if the action button is enabled
        /// </summary>
        public bool ActionsEnabled => (currentSensorAction?.Available ?? false);

        /// <summary>
        /// True if the zero adjust button is enabled
        /// </summary>
        public bool ZeroAdjustEnabled => (currentZeroAdjustAction?.Available ?? false);

        /// <summary>
        /// Image shown next to the action text
        /// </summary>
        public BitmapImage ActionImage => currentSensorAction?.Image;

        /// <summary>
        /// True if the action image should be shown
        /// </summary>
        public bool ShowActionImage => (currentSensorAction?.Image != null);

        /// <summary>
        /// Text to show on the action button
        /// </summary>
        public string ActionText
        {
            // Non-toggle actions show their Name, except Store, which uses a localized label;
            // toggle actions choose by State and by whether the controller is connected to a
            // survey.
            get
            {
                if (currentSensorAction == null)
                    return string.Empty;

                ToggleSensorAction toggleSensorAction = currentSensorAction as ToggleSensorAction;

                if (toggleSensorAction == null)
                {
                    if (currentSensorAction.Key == "Store")
                    {
                        return Strings.ActionControl_Button_StoreMeasurement;
                    }
                    return currentSensorAction.Name;
                }

                // Made this its own if b/c of hairiness of this IF statement
                if (InstrumentController?.IsConnectedToSurvey == true)
                {
                    // Connected to a survey, the label comes from localized Start/Stop strings:
                    // Stop when State is true, Start when false.
                    return (toggleSensorAction.State) ? Strings.ActionControl_Button_Stop : Strings.ActionControl_Button_Start;
                }

                // Otherwise the toggle's own names are used, swapped against State: true shows
                // OffName, false shows OnName.
                return (toggleSensorAction.State) ? toggleSensorAction.OffName : toggleSensorAction.OnName;
            }
        }

        /// <summary>
        /// Tooltip to show on the action button
        /// </summary>
        public string ToolTip
        {
            // Only the Store action, and toggles while connected to a survey, get a tooltip; every
            // other case returns an empty string.
            get
            {
                if (currentSensorAction == null)
                    return string.Empty;

                ToggleSensorAction toggleSensorAction = currentSensorAction as ToggleSensorAction;

                if (toggleSensorAction == null)
                {
                    if (currentSensorAction.Key == "Store")
                    {
                        return Strings.ActionControl_Button_Tooltip;
                    }
                    return string.Empty;
                }

                // Made this its own if b/c of hairiness of this IF statement
                if (InstrumentController?.IsConnectedToSurvey == true)
                {
                    return (toggleSensorAction.State) ? Strings.ActionControl_Button_Tooltip_StopRecord : Strings.ActionControl_Button_Tooltip_StartRecord;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// True if the zero adjustment button should be visible
        /// </summary>
        public bool ShouldShowZeroAdjustmentButton => (currentZeroAdjustAction != null);

        /// <summary>
        /// True if the button should use the 'red' style
        /// </summary>
        public bool UseRedStyle => ((currentSensorAction as ToggleSensorAction)?.State ?? false);

        /// <summary>
        /// Detaches the handler added in the constructor; without this call the ProbeStatus
        /// collection keeps a reference to this instance through its event.
        /// </summary>
        public void Dispose()
        {
            myConnectionsViewModel.ProbeStatus.CollectionChanged -= ProbeStatusCollectionChanged;
        }
    }
}
