// Stand-in for the instrument SDK's measurement models (the SDK is not served).
using System;
using System.Collections.Generic;

namespace X2Sdk.Models
{
	public enum MeasurementState
	{
		Template,
		Progressed,
		Completed
	}

	/// <summary>
	/// A measurement of one sensor, live (Progressed) or stored on the base unit (Completed).
	/// </summary>
	public class Measurement
	{
		public string Id { get; set; }
		public string SessionId { get; set; }
		/// <summary>The measurement's number within its session, from 1.</summary>
		public int SessionIndex { get; set; }
		public DateTime SessionStartDate { get; set; }
		public DateTime DateTime { get; set; }
		public MeasurementState State { get; set; }
		public string SensorKey { get; set; }
		public string SensorName { get; set; }
		public bool Tagged { get; set; }
		public string Comment { get; set; }
		public string ErrorKey { get; set; }
		public string ErrorValue { get; set; }
		public List<MeasurementItem> Items { get; set; } = new List<MeasurementItem>();
		public List<KeyValuePair<string, string>> Settings { get; set; } = new List<KeyValuePair<string, string>>();
		public MetadataNode Metadata { get; set; }
		public MetadataNode DebugMetadata { get; set; }

		internal Measurement Copy()
		{
			return (Measurement)MemberwiseClone();
		}
	}

	/// <summary>One quantity of a measurement: its values and/or its waveform.</summary>
	public class MeasurementItem
	{
		public string Key { get; set; }
		public string Name { get; set; }
		public string ErrorKey { get; set; }
		public string ErrorValue { get; set; }
		public ItemValue ScaledValue { get; set; }
		public ItemValue UnscaledValue { get; set; }
		public ItemWaveform Waveform { get; set; }
		public MetadataNode Metadata { get; set; }
	}

	public class ItemValue
	{
		public string Unit { get; set; }
		/// <summary>Null when the sensor gave no value.</summary>
		public decimal? Value { get; set; }
		public int? Digits { get; set; }
	}

	public class ItemWaveform
	{
		public string Unit { get; set; }
		public float SampleRate { get; set; }
		public float TimeOrigin { get; set; }
		public float[] Samples { get; set; }
		/// <summary>Null when the waveform has no time information.</summary>
		public ItemWaveformTime TimeInfo { get; set; }
	}

	public class ItemWaveformTime
	{
		public float StartOffset { get; set; }
		public float StopOffset { get; set; }
		public float Resolution { get; set; }
		public uint Digits { get; set; }
	}

	/// <summary>A metadata entry with its nested entries.</summary>
	public class MetadataNode
	{
		public string Key { get; set; }
		public string Name { get; set; }
		public string Text { get; set; }
		public List<MetadataNode> Data { get; set; } = new List<MetadataNode>();
	}
}
