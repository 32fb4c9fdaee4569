// Stand-in for the instrument SDK's X2Sdk.Devices.Sensor (the SDK is not served).
using System.ComponentModel;

namespace X2Sdk.Devices
{
	/// <summary>
	/// A sensor attached to a base unit. Raises PropertyChanged for "Settings" and "Status".
	/// </summary>
	public class Sensor : INotifyPropertyChanged
	{
		SensorSettings settings;
		string status = "Ready";

		public Sensor(string key, string name)
		{
			Key = key;
			Name = name;
			settings = new SensorSettings(key);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Key { get; }
		public string Name { get; }

		public SensorSettings Settings
		{
			get { return settings; }
			internal set
			{
				settings = value;
				OnPropertyChanged(nameof(Settings));
			}
		}

		public string Status
		{
			get { return status; }
			protected set
			{
				if (status == value) return;
				status = value;
				OnPropertyChanged(nameof(Status));
			}
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
