using System;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// Where a measurement is stored on the base unit: its session and its index in it.
    /// </summary>
    public class MeasurementContext
    {
        public MeasurementContext(string sessionId, string sessionIndex, DateTime sessionStartDate)
        {
            SessionId = sessionId;
            SessionIndex = sessionIndex;
            SessionStartDate = sessionStartDate;
        }

        public string SessionId { get; }
        public string SessionIndex { get; }
        public DateTime SessionStartDate { get; }
    }
}
