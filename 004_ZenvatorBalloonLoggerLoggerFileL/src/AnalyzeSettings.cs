using System;
using CoordinateLib;
using System.Windows.Forms;
using CoordinateLib.CoordSystems;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Settings used for parsing a specific logger file.
    /// </summary>
    public class AnalyzeSettings : IEquatable<AnalyzeSettings>, ICloneable
    {
        /// <summary>
        /// QNH at launch location
        /// </summary>
        protected double qnh;

        /// <summary>
        /// Coordinate System for displaying of position data
        /// </summary>
        protected CoordSystem coordSystem;

        /// <summary>
        /// Selected altitude mode for displaying logger data
        /// </summary>
        protected AltitudeMode altitudeMode;

        /// <summary>
        /// Instrument errors to adjust OAT and QNH
        /// </summary>
        protected InstrumentError instrError;

        /// <summary>
        /// UTC offset in displaying sounding data
        /// </summary>
        protected int utcOffset;

        /// <summary>
        /// Tolerate binary signature errors
        /// </summary>
        protected bool ignoreSignature;

        /// <summary>
        /// Takeoff and landing detection
        /// </summary>
        protected FlightDetectConfig flightDetectConfig;

        /// <summary>
        /// Perform takeoff and landing detection at startup
        /// </summary>
        protected bool performFlightDetect;

        /// <summary>
        /// Initializes a new instance of <see cref="AnalyzeSettings"/>
        /// </summary>
        public AnalyzeSettings()
            : base()
        {
            qnh = 1013.25;
            // The local offset from UTC in seconds, taken once at construction, so a later
            // daylight-saving change is not tracked.
            utcOffset = (int)Math.Round((DateTime.Now - DateTime.UtcNow).TotalSeconds);
            instrError = new InstrumentError();
            coordSystem = new CoordinateLib.CoordSystems.CoordSystem();
            altitudeMode = new AltitudeMode();
            ignoreSignature = false;
            // Null means no detection config has been set. Equals and Clone both allow for this.
            flightDetectConfig = null;
            performFlightDetect = false;
        }
        
        /// <summary>
        /// AnalyzeSettings constructor
        /// </summary>
        /// <param name="coordSystem"></param>
        /// <param name="altitudeMode"></param>
        /// <param name="qnh"></param>
        /// <param name="instrError"></param>
        /// <param name="utcOffset"></param>
        public AnalyzeSettings(CoordSystem coordSystem, AltitudeMode altitudeMode, double qnh, InstrumentError instrError, int utcOffset)
            : base()
        {
            this.coordSystem = coordSystem;
            this.altitudeMode = altitudeMode;
            this.qnh = qnh;
            this.instrError = instrError;
            this.utcOffset = utcOffset;
            this.ignoreSignature = false;
            this.flightDetectConfig = null;
            this.performFlightDetect = false;
        }

        /// <summary>
        /// QNH at launch location
        /// </summary>
        public double QNH
        {
            get { return qnh; }
            set { qnh = value; }
        }

        /// <summary>
        /// Coordinate System for displaying of position data
        /// </summary>
        public CoordSystem CoordSystem
        {
            get { return coordSystem; }
            set { coordSystem = value; }
        }

        /// <summary>
        /// Selected altitude mode for displaying logger data
        /// </summary>
        public AltitudeMode AltitudeMode
        {
            get { return altitudeMode; }
            set { altitudeMode = value; }
        }

        /// <summary>
        /// Instrument errors to adjust OAT and QNH
        /// </summary>
        public InstrumentError InstrError
        {
            get { return instrError; }
            set { instrError = value; }
        }

        /// <summary>
        /// UTC offset in displaying sounding data
        /// </summary>
        public int UTCOffset
        {
            get { return utcOffset; }
            set { utcOffset = value; }
        }

        /// <summary>
        /// Tolerate binary signature errors
        /// </summary>
        public bool IgnoreSignature
        {
            get { return ignoreSignature; }
            set { ignoreSignature = value; }
        }

        /// <summary>
        /// Takeoff and landing detection
        /// </summary>
        public FlightDetectConfig FlightDetectConfig
        {
            get { return flightDetectConfig; }
            set { flightDetectConfig = value; }
        }

        /// <summary>
        /// Perform takeoff and landing detection at startup
        /// </summary>
        public bool DetectFlightEvents
        {
            get { return performFlightDetect; }
            set { performFlightDetect = value; }
        }

        #region IEquatable<AnalyzeSettings> Members

        /// <summary>
        /// Throws if other, or any of its compared members, is null.
        /// </summary>
        public bool Equals(AnalyzeSettings other)
        {
            return ( altitudeMode.Equals(other.altitudeMode) &&
                    coordSystem.Equals(other.coordSystem) &&
                    qnh == other.qnh &&
                    utcOffset == other.utcOffset &&
                    instrError.Equals(other.instrError) &&
                    (flightDetectConfig == null ? other.flightDetectConfig == null : flightDetectConfig.Equals(other.flightDetectConfig)) &&
                    ignoreSignature == other.ignoreSignature &&
                    performFlightDetect == other.performFlightDetect);

        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            AnalyzeSettings other = new AnalyzeSettings();
            other.qnh = this.qnh;
            // The coordinate system and altitude mode are shared with the clone, not copied. Only
            // the instrument error and detection config are cloned.
            other.coordSystem = this.coordSystem;
            other.altitudeMode = this.altitudeMode;
            if (this.instrError != null)
            {
                other.instrError = (InstrumentError)this.instrError.Clone();
            }
            other.utcOffset = this.utcOffset;
            other.ignoreSignature = this.ignoreSignature;
            if (this.flightDetectConfig != null)
            {
                other.flightDetectConfig = (FlightDetectConfig)this.flightDetectConfig.Clone();
            }
            other.performFlightDetect = this.performFlightDetect;
            return other;
        }

        #endregion
    }
}
