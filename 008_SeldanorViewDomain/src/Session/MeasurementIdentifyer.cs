/*
 * Pairs a session id with a measurement id so the two travel together; both stay settable after
 * construction.
 */
namespace Seldanor.View.Domain.Session
{
    public sealed class MeasurementIdentifyer
    {
        public string MeasurementId { get; set; }
        public string SessionId { get; set; }

        public MeasurementIdentifyer(string sessionId, string measurementId)
        {
            SessionId = sessionId;
            MeasurementId = measurementId;
        }
    }
}
