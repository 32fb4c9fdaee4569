/*
 * Defines immutable, SDK-free types for the survey sensor: its trigger mode and recording state,
 * and its dose bar with peak, level and saturation. Each of these is wrapped in an argument type
 * for change notifications. SurveyModeMappers builds the survey mode types from SDK values.
 */
namespace Seldanor.View.Domain.InstrumentCommunication
{
    public enum SurveyTrigMode
    {
        Manual,
        Automatic
    }

    public enum SurveyState
    {
        Idle,
        Measuring
    }

    /// <summary>How a survey sensor is triggered and whether it records.</summary>
    public class SurveyMode
    {
        /// <summary>
        /// Both values are fixed here, so a change arrives as a new SurveyMode inside
        /// SurveyModeChangedArgs.
        /// </summary>
        public SurveyMode(SurveyTrigMode trigMode, SurveyState state)
        {
            TrigMode = trigMode;
            State = state;
        }

        public SurveyTrigMode TrigMode { get; }
        public SurveyState State { get; }
    }

    public class SurveyModeChangedArgs
    {
        public SurveyModeChangedArgs(SurveyMode surveyMode)
        {
            SurveyMode = surveyMode;
        }

        public SurveyMode SurveyMode { get; }
    }

    /// <summary>The survey sensor's dose bar.</summary>
    public class DoseBarInfo
    {
        /// <summary>
        /// Peak, level and saturation arrive together as one snapshot and cannot change afterwards.
        /// </summary>
        public DoseBarInfo(double peak, double level, bool saturated)
        {
            Peak = peak;
            Level = level;
            Saturated = saturated;
        }

        public double Peak { get; }
        public double Level { get; }
        public bool Saturated { get; }
    }

    public class DoseBarChangedArgs
    {
        public DoseBarChangedArgs(DoseBarInfo doseBar)
        {
            DoseBar = doseBar;
        }

        public DoseBarInfo DoseBar { get; }
    }
}
