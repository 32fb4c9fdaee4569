// Stand-in for the instrument SDK's X2Sdk.Devices.SurveySensor and SurveyScale (the SDK is not served).
using System;

namespace X2Sdk.Devices
{
	/// <summary>The survey meter's dose bar: its level and peak, less the zero offset.</summary>
	public class SurveyScale
	{
		public SurveyScale(double peak, double level, bool saturated)
		{
			Peak = peak;
			Level = level;
			Saturated = saturated;
		}

		public double Peak { get; }
		public double Level { get; }
		public bool Saturated { get; }
	}

	/// <summary>
	/// A survey sensor (key "Survey"): records on request and reports its dose bar.
	/// </summary>
	public class SurveySensor : Sensor
	{
		public enum Trigger
		{
			Manual,
			Automatic
		}

		public enum RecordState
		{
			Idle,
			Measuring
		}

		public class Mode
		{
			internal Mode(Trigger trigMode, RecordState state)
			{
				TrigMode = trigMode;
				State = state;
			}

			public Trigger TrigMode { get; }
			public RecordState State { get; }
		}

		public class SurveyModeChangedArgs : EventArgs
		{
			internal SurveyModeChangedArgs(Mode surveyMode)
			{
				SurveyMode = surveyMode;
			}

			public Mode SurveyMode { get; }
		}

		SurveyScale raw = new SurveyScale(0, 0, false);
		double zero;

		public SurveySensor(string name) : base("Survey", name)
		{
			SurveyMode = new Mode(Trigger.Manual, RecordState.Idle);
		}

		public event Action<SurveyModeChangedArgs> SurveyModeChanged;
		public event Action<SurveyScale> SurveyScaleChanged;

		public Mode SurveyMode { get; private set; }

		/// <summary>The dose bar as shown: the raw reading less the zero offset.</summary>
		public SurveyScale Scale => new SurveyScale(raw.Peak - zero, raw.Level - zero, raw.Saturated);

		/// <summary>Hands the sensor a new raw reading (stand-in: drives the dose bar).</summary>
		public void HandScale(SurveyScale reading)
		{
			raw = reading;
			SurveyScaleChanged?.Invoke(Scale);
		}

		internal void SetState(RecordState state)
		{
			SurveyMode = new Mode(SurveyMode.TrigMode, state);
			Status = state == RecordState.Measuring ? "Measuring" : "Ready";
			SurveyModeChanged?.Invoke(new SurveyModeChangedArgs(SurveyMode));
		}

		internal void SetZero(bool adjust)
		{
			zero = adjust ? raw.Level : 0;
			SurveyScaleChanged?.Invoke(Scale);
		}
	}
}
