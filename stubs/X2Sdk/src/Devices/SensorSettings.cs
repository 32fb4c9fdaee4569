// Stand-in for the instrument SDK's sensor settings (the SDK is not served).
using System.Collections.Generic;
using System.Linq;

namespace X2Sdk.Devices
{
	/// <summary>
	/// The settings of one sensor. A copy read from the base unit; assigning it to
	/// BaseUnit.SensorSettings writes it to the sensor.
	/// </summary>
	public class SensorSettings
	{
		internal SensorSettings(string sensorKey)
		{
			SensorKey = sensorKey;
		}

		public string SensorKey { get; }
		public List<BooleanSensorSetting> BooleanSettings { get; private set; } = new List<BooleanSensorSetting>();
		public List<EnumSensorSetting> EnumSettings { get; private set; } = new List<EnumSensorSetting>();
		public List<RangeSensorSetting> RangeSettings { get; private set; } = new List<RangeSensorSetting>();

		public IEnumerable<string> Keys =>
			BooleanSettings.Select(x => x.Key).Concat(EnumSettings.Select(x => x.Key)).Concat(RangeSettings.Select(x => x.Key));

		public bool HasBooleanSetting(string key) => BooleanSettings.Any(x => x.Key == key);
		public bool HasEnumSetting(string key) => EnumSettings.Any(x => x.Key == key);
		public bool HasRangeSetting(string key) => RangeSettings.Any(x => x.Key == key);
		public BooleanSensorSetting BooleanSetting(string key) => BooleanSettings.First(x => x.Key == key);
		public EnumSensorSetting EnumSetting(string key) => EnumSettings.First(x => x.Key == key);
		public RangeSensorSetting RangeSetting(string key) => RangeSettings.First(x => x.Key == key);

		internal SensorSettings Copy()
		{
			var copy = (SensorSettings)MemberwiseClone();
			copy.BooleanSettings = BooleanSettings.Select(x => (BooleanSensorSetting)x.Copy()).ToList();
			copy.EnumSettings = EnumSettings.Select(x => (EnumSensorSetting)x.Copy()).ToList();
			copy.RangeSettings = RangeSettings.Select(x => (RangeSensorSetting)x.Copy()).ToList();
			return copy;
		}
	}

	public abstract class SensorSetting
	{
		public string Key { get; set; }
		public string Name { get; set; }

		internal SensorSetting Copy() => (SensorSetting)MemberwiseClone();
	}

	public class BooleanSensorSetting : SensorSetting
	{
		public bool Value { get; set; }
	}

	public class EnumSensorSetting : SensorSetting
	{
		public List<EnumSensorSettingEntry> Entries { get; set; } = new List<EnumSensorSettingEntry>();
		public EnumSensorSettingEntry Value { get; set; }
	}

	public class EnumSensorSettingEntry
	{
		public string Key { get; set; }
		public string Name { get; set; }
	}

	public class RangeSensorSetting : SensorSetting
	{
		public double Min { get; set; }
		public double Max { get; set; }
		public double Step { get; set; }
		public string Unit { get; set; }
		public double Value { get; set; }
	}
}
