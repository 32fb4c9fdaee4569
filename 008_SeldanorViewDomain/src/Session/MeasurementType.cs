namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// The state of a measurement. The base unit reports Progressed while a measurement runs and
    /// Completed when it is done; the viewer's other names for those two states are aliases.
    /// </summary>
    public enum MeasurementType
    {
        Empty,
        Template,
        Progressed,
        Completed,
        Manual,
        Measurement = Completed,
        Dose = Completed,
        RadiationMeasurement = Completed,
        StartTrigger = Progressed
    }
}
