namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// The R1 instrument's value keys: its rates are plotted per second rather than per millisecond.
    /// </summary>
    public static class R1MeasurementParser
    {
        public const string R1RatePrefix = "R1DoseRate";

        public static bool IsR1Rate(string key)
        {
            return key != null && key.StartsWith(R1RatePrefix, System.StringComparison.Ordinal);
        }
    }
}
