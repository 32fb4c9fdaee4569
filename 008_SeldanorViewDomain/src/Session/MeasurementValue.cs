using System.Collections.Generic;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// One value of a measurement (for example a dose or a voltage), with its unit and error.
    /// </summary>
    public class MeasurementValue
    {
        public MeasurementValue(string label, string key, string unit, decimal? value, int? digits,
            KeyValuePair<string, string> error, Metadata metadata, bool isLive)
        {
            Label = label;
            Key = key;
            Unit = unit;
            Value = value;
            Digits = digits;
            Error = error;
            Metadata = metadata ?? new Metadata();
            IsLive = isLive;
        }

        public string Label { get; }
        public string Key { get; }
        public string Unit { get; }
        public decimal? Value { get; }
        public int? Digits { get; }
        public KeyValuePair<string, string> Error { get; }
        public Metadata Metadata { get; }
        public bool IsLive { get; }
    }
}
