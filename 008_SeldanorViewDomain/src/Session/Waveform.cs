/*
 * Keeps a waveform's samples, unit, digits and time origin as read-only values, and its time
 * window in a WaveformTimeInfo. The constructors store the given arrays themselves rather than
 * copies.
 */
namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// A sampled curve of one measurement value: x in milliseconds (or seconds for R1 rates).
    /// </summary>
    public class Waveform
    {
        public Waveform(string unit, string key, string label, float sampleRate, float[] xSamples, float[] ySamples,
            int significantDigits, float timeOrigin, WaveformTimeInfo timeInfo)
        {
            Unit = unit;
            Key = key;
            Label = label;
            SampleRate = sampleRate;
            XSamples = xSamples;
            YSamples = ySamples;
            SignificantDigits = significantDigits;
            TimeOrigin = timeOrigin;
            TimeInfo = timeInfo;
        }

        public string Unit { get; }
        public string Key { get; }
        public string Label { get; }
        public float SampleRate { get; }
        public float[] XSamples { get; }
        public float[] YSamples { get; }
        /// <summary>
        /// Counts only the y samples and is 0 when no y array was given; XSamples is not looked at.
        /// </summary>
        public int SampleCount => YSamples?.Length ?? 0;
        public int SignificantDigits { get; }
        public float TimeOrigin { get; }
        public WaveformTimeInfo TimeInfo { get; }
    }

    /// <summary>
    /// A waveform's start and stop offsets, with the resolution and the digit count for showing
    /// times; all four are fixed at construction.
    /// </summary>
    public class WaveformTimeInfo
    {
        public WaveformTimeInfo(float startOffset, float stopOffset, float resolution, uint digits)
        {
            StartOffset = startOffset;
            StopOffset = stopOffset;
            Resolution = resolution;
            Digits = digits;
        }

        public float StartOffset { get; }
        public float StopOffset { get; }
        public float Resolution { get; }
        public uint Digits { get; }
    }
}
