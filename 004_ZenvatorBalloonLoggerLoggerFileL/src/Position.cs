/*
 * Holds one logged fix: UTC time, coordinates, pressure and GPS altitudes, validity and satellite
 * data. GetAltitude and GetAltitudeMeter compute an altitude for a chosen source on demand.
 * Convert stores coordinate strings, altitude and local time in fields that keep their defaults
 * until it is called. Track converts every point, marker and declaration position this way and
 * also stores a smoothed ground speed here.
 */
using System;
using System.Text;
using CoordinateLib;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class Position
    {
        protected DateTime utcTime;
        protected DateTime localTime;
        protected double latitude;
        protected double longitude;
        protected double altQNEmeter;
        protected double altGPSmeter;
        protected bool valid;
        protected int satellites;
        protected int dgps_station;

        /// <summary>
        /// Negative station ids mean there is no differential fix. SatellitesString adds a 'd' only
        /// for ids of zero or more, so 7 satellites with station 3 show as "7d".
        /// </summary>
        public const int DGPS_UNKNOWN = -2;
        public const int DGPS_OFF = -1;

        protected double altitude;
        protected String coord1;
        protected String coord2;
        protected double groundSpeed;

        public Position(DateTime utcTime, double latitude, double longitude,
                        double altQNEmeter, double altGPSmeter, bool valid, int satelites, int dgps_station)
        {
            this.utcTime = utcTime;
            this.latitude = latitude;
            this.longitude = longitude;
            this.altQNEmeter = altQNEmeter;
            this.altGPSmeter = altGPSmeter;
            this.valid = valid;
            this.satellites = satelites;
            this.dgps_station = dgps_station;
        }
        
        public DateTime UTCTime { get { return utcTime; } }
        public DateTime LocalTime { get { return localTime; } }

        /// <summary>
        /// The offset is in seconds, so 3600 turns 10:00 UTC into 11:00.
        /// </summary>
        public DateTime GetLocalTime(int utcShift)
        {
            return utcTime.AddSeconds(utcShift);
        }
        public double Latitude { get { return latitude; } }
        public double Longitude { get { return longitude; } }
        public double AltitudeQNEMeter { get { return altQNEmeter; } }
        public double AltitudeGPSMeter { get { return altGPSmeter; } }
        public bool Valid { get { return valid; } }
        public int Satellites { get { return satellites; } }

        public String SatellitesString
        {
            get
            {
                String sats = satellites.ToString();
                if (dgps_station >= 0) sats += "d";
                return sats;
            }
        }

        public int DGPSStation { get { return dgps_station; } }

        public double GetAltitude(AltitudeMode mode, double QNH, decimal instrumentError, Track.LoggerTypeEnum loggerType)
        {
            // The metre value from GetAltitudeMeter is converted into the mode's unit.
            double m = GetAltitudeMeter(mode, QNH, instrumentError, loggerType);
            return mode.ConvertFromMeter(m);      
        }

        public double GetAltitudeMeter(AltitudeMode mode, double qnh, decimal instrumentError, Track.LoggerTypeEnum loggerType)
        {
            // The QNE and QNH sources add the instrument error, the GPS altitude is returned
            // unchanged, and an unknown source gives 0.
            switch (mode.Source)
            {
                case AltitudeMode.AltitudeSource.BarometricQNE:
                    return this.altQNEmeter + (double)instrumentError;
                case AltitudeMode.AltitudeSource.GPS:
                    return this.altGPSmeter;
                case AltitudeMode.AltitudeSource.BarometricQNH:
                    return this.ConvertAltitudeQNH(this.altQNEmeter, qnh, loggerType) + (double)instrumentError;
                default:
                    return 0d;
            }
        }

        public double ConvertAltitudeQNH(double altQNE, double qnh, Track.LoggerTypeEnum loggerType)
        {
            // Live sensor and app loggers use the standard-atmosphere pressure formula. With a QNH
            // of 1013.25 the pressure term drops out and the result is close to altQNE, since
            // 5.254998817625267 × 0.190295 is near 1.
            if (loggerType == Track.LoggerTypeEnum.BalloonLiveApp || loggerType == Track.LoggerTypeEnum.BalloonLiveSensor)
            {
                return (1 - Math.Pow(Math.Pow(1 - (altQNE / 44330.7692), 5.254998817625267) + 1 - (qnh / 1013.25), 0.190295)) * 44330.7692;
            }

            // Other loggers use a linear shift whose slope differs below and above standard
            // pressure. A QNH of 1003.25 lowers the altitude by 10/0.119 ≈ 84.0 m, 1023.25 raises
            // it by 10/0.121 ≈ 82.6 m, and exactly 1013.25 leaves it unchanged.
            double altQNH = altQNE;
            if (qnh < 1013.25f)
            {
                altQNH = altQNE + ((qnh - 1013.25f) / 0.119);
            }
            else if (qnh > 1013.25f)
            {
                altQNH = altQNE + ((qnh - 1013.25f) / 0.121);
            }
            return altQNH;
        }

        public void ConvertCoordinate(Converter coordConv, out String coord1, out String coord2)
        {
            // The strings are returned untrimmed, unlike the ones Convert stores.
            CoordinatesData coord = coordConv.Convert(latitude, longitude, altGPSmeter, null, valid);
            coord1 = coord.ZoneLine1;
            coord2 = coord.Line2;            
        }

        public void Convert(AnalyzeSettings analyzeSettings, Converter coordConv, String loggerId, Track.LoggerTypeEnum loggerType)
        {
            // The GPS altitude is passed to the coordinate converter whatever altitude source the
            // settings choose.
            CoordinatesData coord = coordConv.Convert(latitude, longitude, altGPSmeter, null, valid);
            coord1 = coord.ZoneLine1.Trim();
            coord2 = coord.Line2.Trim();

            // The instrument error is looked up by this logger's id, so an id missing from the
            // file adds nothing.
            altitude = GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(loggerId), loggerType);


            localTime = utcTime.AddSeconds(analyzeSettings.UTCOffset);
        }

        public double Altitude { get { return altitude; } }
        public String Coord1 { get { return coord1; } }
        public String Coord2 { get { return coord2; } }

        /// <summary>
        /// Set by Track.CalculateGroundSpeed and zero until then.
        /// </summary>
        public double GroundSpeed_kmh { get { return groundSpeed; } set { groundSpeed = value; } }
    }
}
