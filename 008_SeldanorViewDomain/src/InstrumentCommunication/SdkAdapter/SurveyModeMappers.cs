/*
 * Converts the SDK's survey sensor mode and its change event into the domain's SurveyMode and
 * SurveyModeChangedArgs, so survey state reaches the domain without SDK types.
 */
using X2Sdk.Devices;

namespace Seldanor.View.Domain.InstrumentCommunication.SdkAdapter
{
    /// <summary>
    /// Maps the SDK's survey modes to the domain's.
    /// </summary>
    public static class SurveyModeMappers
    {
        public static SurveyMode MapSurveyMode(SurveySensor.Mode mode)
        {
            // Any trigger other than Automatic becomes Manual, and any state other than Measuring
            // becomes Idle.
            return new SurveyMode(mode.TrigMode == SurveySensor.Trigger.Automatic ? SurveyTrigMode.Automatic : SurveyTrigMode.Manual,
                mode.State == SurveySensor.RecordState.Measuring ? SurveyState.Measuring : SurveyState.Idle);
        }

        public static SurveyModeChangedArgs MapSurveyModeChangedArgs(SurveySensor.SurveyModeChangedArgs args)
        {
            return new SurveyModeChangedArgs(MapSurveyMode(args.SurveyMode));
        }
    }
}
