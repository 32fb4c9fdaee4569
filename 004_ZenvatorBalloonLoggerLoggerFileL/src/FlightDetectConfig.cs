using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Configuration for <see cref="FlightDetector"/>
    /// </summary>
    public class FlightDetectConfig : IEquatable<FlightDetectConfig>, ICloneable
    {
        /// <summary>
        /// Ground speed at takeoff
        /// </summary>
        public double TakeOffSpeed_kmh { get; set; }

        /// <summary>
        /// Rise rate at takeoff
        /// </summary>
        public double TakeOffVario_ms { get; set; }

        /// <summary>
        /// Atltitudinal difference at takeoff
        /// </summary>
        public double TakeOffAlt_m { get; set; }

        /// <summary>
        /// Ground speed during landing
        /// </summary>
        public double LandingSpeed_kmh { get; set; }

        /// <summary>
        /// Sinking speed during landing
        /// </summary>
        public double LandingVario_ms { get; set; }

        /// <summary>
        /// Maximum altitude difference during landing
        /// </summary>
        public double LandingAlt_m { get; set; }

        /// <summary>
        /// Time interval to mark a second event as false
        /// </summary>
        public int TagShortFlightInterval_s { get; set; }

        /// <summary>
        /// Time interval to mark a second event as false
        /// </summary>
        public int TagShortLandingInterval_s { get; set; }

        /// <summary>
        /// Switch for add possible false positives
        /// </summary>
        public bool AddPossibleFalsePositive { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public FlightDetectConfig()
        {
            // Defaults: takeoff needs a 30 m climb within 60 s, or 5 s above 10 km/h or above 1
            // m/s.
            TakeOffAlt_m = 30.0;
            TakeOffSpeed_kmh = 10.0;
            TakeOffVario_ms = 1.0;

            // Defaults: landing needs under 3 m altitude spread over 30 s, with all of the last 60
            // s below 10 km/h and 0.2 m/s.
            LandingAlt_m = 3.0;
            LandingSpeed_kmh = 10.0;
            LandingVario_ms = 0.2;

            // Events closer together than 240 s are both tagged as possible false events.
            TagShortFlightInterval_s = 240;
            TagShortLandingInterval_s = 240;

            AddPossibleFalsePositive = false;
        }

        #region IEquatable<FlightDetectConfig> Members

        /// <summary>
        /// Compares doubles exactly, which is enough for values copied by Clone. Throws if other is
        /// null.
        /// </summary>
        public bool Equals(FlightDetectConfig other)
        {
            return( TakeOffAlt_m == other.TakeOffAlt_m &&
                    TakeOffSpeed_kmh == other.TakeOffSpeed_kmh &&
                    TakeOffVario_ms == other.TakeOffVario_ms &&
                    LandingAlt_m == other.LandingAlt_m &&
                    LandingSpeed_kmh == other.LandingSpeed_kmh &&
                    LandingVario_ms == other.LandingVario_ms &&
                    TagShortFlightInterval_s == other.TagShortFlightInterval_s &&
                    TagShortLandingInterval_s == other.TagShortLandingInterval_s &&
                    AddPossibleFalsePositive == other.AddPossibleFalsePositive);
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            FlightDetectConfig newObj = new FlightDetectConfig()
            {
                TakeOffAlt_m = this.TakeOffAlt_m,
                TakeOffSpeed_kmh = this.TakeOffSpeed_kmh,
                TakeOffVario_ms = this.TakeOffVario_ms,
                LandingAlt_m = this.LandingAlt_m,
                LandingSpeed_kmh = this.LandingSpeed_kmh,
                LandingVario_ms = this.LandingVario_ms,
                TagShortFlightInterval_s = this.TagShortFlightInterval_s,
                TagShortLandingInterval_s = this.TagShortLandingInterval_s,
                AddPossibleFalsePositive = this.AddPossibleFalsePositive
            };

            return newObj;
        }

        #endregion
    }
}
