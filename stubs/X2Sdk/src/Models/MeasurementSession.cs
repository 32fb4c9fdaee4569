// Stand-in for the instrument SDK's X2Sdk.Models.MeasurementSession (the SDK is not served).
using System;
using System.Collections.Generic;

namespace X2Sdk.Models
{
	/// <summary>A session stored on the base unit: the ids of its measurements.</summary>
	public class MeasurementSession
	{
		public string Id { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime StopDate { get; set; }
		public string SensorKey { get; set; }
		public string SensorName { get; set; }
		public List<string> Measurements { get; set; } = new List<string>();

		internal MeasurementSession Copy()
		{
			var copy = (MeasurementSession)MemberwiseClone();
			copy.Measurements = new List<string>(Measurements);
			return copy;
		}
	}

	/// <summary>How the viewer lays out a sensor's values.</summary>
	public class SensorPanelLayout
	{
		public string Name { get; set; }
		public string SensorKey { get; set; }
		public int ColumnsPerRow { get; set; }
		public float FontScale { get; set; }
		public List<string> Keys { get; set; } = new List<string>();
	}
}
