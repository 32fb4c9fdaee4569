using Dalravia.Charts;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.GUI.Utilities
{
    public static class ChartUtilities
    {
        private const string r1DoseRateKey = "R1DoseRate";

        /// <summary>
        /// The time axis is in seconds for the R1 dose rate, else in milliseconds.
        /// </summary>
        public static string GetTimeLabel(string key)
        {
            return key == r1DoseRateKey ? "Time [s]" : "Time [ms]";
        }

        /// <summary>
        /// The waveform's samples as chart points: time on X, value on Y.
        /// </summary>
        public static IDataSeries CreateDataSeries(Waveform waveform)
        {
            var series = new DataSeries<double, double>();
            var count = System.Math.Min(waveform.XSamples.Length, waveform.YSamples.Length);
            for (var i = 0; i < count; i++)
                series.Add(new DataPoint<double, double>(waveform.XSamples[i], waveform.YSamples[i]));
            return series;
        }
    }
}
