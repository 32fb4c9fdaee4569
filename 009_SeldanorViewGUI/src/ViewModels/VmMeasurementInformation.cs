/*
 * Shows the session controller's selected measurement in the information panel, reading every
 * value through from it so nothing is cached. When the controller reports a new selection, all
 * five bound properties are raised together. With no selection they fall back to false, empty
 * strings and empty lists. Editing the comment writes straight into the selected measurement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.GUI.ViewModels
{
    /// <summary>
    /// The information panel of the selected measurement: its values, its settings and its comment.
    /// </summary>
    public sealed class VmMeasurementInformation : ViewModelBase, IDisposable
    {
        private readonly ISessionController sessionController;

        public VmMeasurementInformation(ISessionController sessionController)
        {
            this.sessionController = sessionController;
            sessionController.PropertyChanged += SessionControllerOnPropertyChanged;
        }

        private IMeasurement Measurement => sessionController?.SelectedMeasurement;

        public bool HasMeasurement => Measurement != null;

        public string Title => Measurement == null ? string.Empty : $"{Measurement.Number}  {Measurement.DateTime}  {Measurement.DetectorName}";

        /// <summary>
        /// Each value as its label and its value with unit.
        /// </summary>
        public List<KeyValuePair<string, string>> Values =>
            Measurement?.ScaledValues?.Select(it => new KeyValuePair<string, string>(it.Label, $"{it.Value} {it.Unit}")).ToList()
            ?? new List<KeyValuePair<string, string>>();

        public List<KeyValuePair<string, string>> Settings => Measurement?.Settings ?? new List<KeyValuePair<string, string>>();

        public string Comment
        {
            get => Measurement?.Comment ?? string.Empty;
            set
            {
                // No measurement, or an unchanged text, means no write and no change event.
                if (Measurement == null || Measurement.Comment == value)
                    return;
                Measurement.Comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        private void SessionControllerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other controller properties do not affect the panel.
            if (e.PropertyName != nameof(ISessionController.SelectedMeasurement))
                return;

            OnPropertyChanged(nameof(HasMeasurement));
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Values));
            OnPropertyChanged(nameof(Settings));
            OnPropertyChanged(nameof(Comment));
        }

        public void Dispose()
        {
            sessionController.PropertyChanged -= SessionControllerOnPropertyChanged;
        }
    }
}
