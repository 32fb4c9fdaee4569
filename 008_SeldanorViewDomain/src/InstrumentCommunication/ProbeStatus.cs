using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media.Imaging;
using X2Sdk.Devices;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    /// <summary>
    /// A sensor attached to the instrument: its status, settings, icon and the actions it offers.
    /// </summary>
    public class ProbeStatus : INotifyPropertyChanged
    {
        private Image probeIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; private set; }
        public string Name { get; private set; }
        public string Status { get; private set; }
        public ProbeSettings Settings { get; private set; }
        public List<SensorAction> Actions { get; private set; } = new List<SensorAction>();

        public Image ProbeIcon
        {
            get => probeIcon;
            set { probeIcon = value; OnPropertyChanged(nameof(ProbeIcon)); }
        }

        /// <summary>
        /// Takes the sensor's key, name and status. A survey sensor offers recording (a toggle) and
        /// zero adjust/reset; any other sensor offers storing its measurement.
        /// </summary>
        public void UpdateStatus(Sensor sensor)
        {
            Key = sensor.Key;
            Name = sensor.Name;
            Status = sensor.Status;
            var actions = new List<SensorAction>();
            if (sensor is SurveySensor surveySensor)
            {
                actions.Add(new ToggleSensorAction("Record", sensor.Key, "Record", "Start", "Stop",
                    surveySensor.SurveyMode?.State == SurveySensor.RecordState.Measuring));
                actions.Add(new SensorAction("ZeroAdjust", sensor.Key, "Zero adjust"));
                actions.Add(new SensorAction("ZeroReset", sensor.Key, "Zero reset"));
            }
            else
            {
                actions.Add(new SensorAction("Store", sensor.Key, "Store"));
            }
            Actions = actions;
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(Actions));
        }

        public void UpdateSettings(ProbeSettings settings)
        {
            Settings = settings;
            OnPropertyChanged(nameof(Settings));
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>An action a sensor offers, performed through IInstrumentController.PerformAction.</summary>
    public class SensorAction
    {
        public SensorAction(string key, string sensorKey, string name)
        {
            Key = key;
            SensorKey = sensorKey;
            Name = name;
        }

        public string Key { get; }
        public string SensorKey { get; }
        public string Name { get; }
        public bool Available { get; set; } = true;

        /// <summary>The action's picture; none for the X2's actions.</summary>
        public BitmapImage Image => null;
    }

    /// <summary>An action that is switched on and off, such as recording.</summary>
    public class ToggleSensorAction : SensorAction
    {
        public ToggleSensorAction(string key, string sensorKey, string name, string onName, string offName, bool state)
            : base(key, sensorKey, name)
        {
            OnName = onName;
            OffName = offName;
            State = state;
        }

        public string OnName { get; }
        public string OffName { get; }
        /// <summary>True while the action is on.</summary>
        public bool State { get; }
    }

    /// <summary>The value a sensor shows while it measures.</summary>
    public class LiveValue
    {
        public LiveValue(string label, decimal? value, string unit)
        {
            Label = label;
            Value = value;
            Unit = unit;
        }

        public string Label { get; }
        public decimal? Value { get; }
        public string Unit { get; }

        public override string ToString() => $"{Label}: {Value?.ToString() ?? "---"} {Unit}";
    }

    /// <summary>The settings of one sensor.</summary>
    public class ProbeSettings
    {
        public string ProbeKey { get; set; }
        public List<ProbeSetting> Items { get; } = new List<ProbeSetting>();
    }

    public abstract class ProbeSetting
    {
        public string Key { get; set; }
        public string Name { get; set; }
    }

    public class BooleanSetting : ProbeSetting
    {
        public bool Value { get; set; }
    }

    public class EnumSetting : ProbeSetting
    {
        public List<EnumSettingEntry> Entries { get; } = new List<EnumSettingEntry>();
        /// <summary>The key of the chosen entry.</summary>
        public string Value { get; set; }
    }

    public class EnumSettingEntry
    {
        public string Key { get; set; }
        public string Name { get; set; }
    }

    public class RangeSetting : ProbeSetting
    {
        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public decimal Step { get; set; }
        public string Unit { get; set; }
        public decimal Value { get; set; }
    }
}
