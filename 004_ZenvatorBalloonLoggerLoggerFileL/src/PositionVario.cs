using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Represents Position with vario information
    /// </summary>
    public class PositionVario : Position
    {
        /// <summary>
        /// Vertical speed in m/s. FlightDetector compares it with the config thresholds.
        /// </summary>
        private double vario;

        /// <summary>
        /// Constructor of PositionVario
        /// </summary>
        public PositionVario(DateTime utcTime, double latitude, double longitude, double altQNEmeter, double altGPSmeter, bool valid, int satelites, int dgps_station, double vario)
            : base(utcTime, latitude, longitude, altQNEmeter, altGPSmeter, valid, satelites, dgps_station)
        {
            this.vario = vario;
        }

        /// <summary>
        /// Vario in meters per second
        /// </summary>
        public double VarioMeterSecond
        {
            get { return vario; }
        }
    }
}
