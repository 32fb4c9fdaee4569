/*
 * Pairs an altitude source (GPS, barometric QNH or QNE) with a display unit, offers the selectable
 * combinations, converts metre values into the chosen unit and writes the two matching keys into a
 * logger config file. Source, unit and name are set only by the constructors and have no setters.
 * Equality depends only on source and unit, never on the display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class AltitudeMode : IEquatable<AltitudeMode>
    {
        private AltitudeUnit altitudeUnit;

        private AltitudeSource altitudeSource;

        private string name;

        /// <summary>
        /// Get list of altitudes all options
        /// </summary>
        /// <returns></returns>
        public static AltitudeMode[] GetList()
        {
            // Each call builds fresh instances, in the order a caller receives them, with the QNE
            // pair last.
            List<AltitudeMode> altList = new List<AltitudeMode>()
            { 
                new AltitudeMode("Barometric QNH, Feet", AltitudeUnit.Feet, AltitudeSource.BarometricQNH),
                new AltitudeMode("Barometric QNH, Meter", AltitudeUnit.Meter, AltitudeSource.BarometricQNH),
                new AltitudeMode("GPS, Feet", AltitudeUnit.Feet, AltitudeSource.GPS),
                new AltitudeMode("GPS, Meter", AltitudeUnit.Meter, AltitudeSource.GPS),
                new AltitudeMode("Barometric QNE, Feet", AltitudeUnit.Feet, AltitudeSource.BarometricQNE),
                new AltitudeMode("Barometric QNE, Meter", AltitudeUnit.Meter, AltitudeSource.BarometricQNE),
            };
            return altList.ToArray();
        }

        /// <summary>
        /// Get list of altitudes for hardware loggers
        /// </summary>
        /// <returns></returns>
        public static AltitudeMode[] GetHwList()
        {
            // Holds the same first four entries as GetList but no QNE modes, so a QNE mode has no
            // equal in this list.
            List<AltitudeMode> altList = new List<AltitudeMode>()
            { 
                new AltitudeMode("Barometric QNH, Feet", AltitudeUnit.Feet, AltitudeSource.BarometricQNH),
                new AltitudeMode("Barometric QNH, Meter", AltitudeUnit.Meter, AltitudeSource.BarometricQNH),
                new AltitudeMode("GPS, Feet", AltitudeUnit.Feet, AltitudeSource.GPS),
                new AltitudeMode("GPS, Meter", AltitudeUnit.Meter, AltitudeSource.GPS),
            };
            return altList.ToArray();
        }

        /// <summary>
        /// With no arguments the mode is metres with QNE as source and an empty name, which is what
        /// a new AnalyzeSettings starts with.
        /// </summary>
        public AltitudeMode()
        {
            name = "";
            altitudeUnit = AltitudeUnit.Meter;
            altitudeSource = AltitudeSource.BarometricQNE;
        }

        public AltitudeMode(string name, AltitudeUnit unit, AltitudeSource source)
        {
            altitudeUnit = unit;
            altitudeSource = source;
            this.name = name;
        }

        public AltitudeUnit Unit
        {
            get
            {
                return altitudeUnit;
            }
        }

        public AltitudeSource Source
        {
            get
            {
                return altitudeSource;
            }
        }

        /// <summary>
        /// The empty default only applies to a value outside the three enum members.
        /// </summary>
        public string SourceShortName
        {
            get
            {
                switch (altitudeSource)
                {
                    case AltitudeSource.BarometricQNE: { return "QNE"; }
                    case AltitudeSource.BarometricQNH: { return "QNH"; }
                    case AltitudeSource.GPS: { return "GPS"; }
                    default: { return ""; }
                }
            }
        }

        /// <summary>
        /// Converts meter into desired unit system
        /// </summary>
        public double ConvertFromMeter(double alt)
        {
            switch (altitudeUnit)
            {
                // This is the feet-per-metre factor, so 100 m gives 328.08399 ft. FlightDetector
                // uses this method to turn its metre thresholds into the display unit.
                case AltitudeUnit.Feet: { return alt * 3.2808399; }
                case AltitudeUnit.Meter: { return alt; }
            }
            // Reached only when the unit holds a value outside Feet and Meter.
            return 0.0;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public override string ToString()
        {
            return name;
        }

        public string UnitText
        {
            get
            {
                switch (altitudeUnit)
                {
                    case AltitudeUnit.Feet: { return "ft"; }
                    case AltitudeUnit.Meter: { return "m"; }
                }
                return "";
            }
        }

        /// <summary>
        /// Writes two keys. showgpsalt is 1 only for GPS and 0 for both barometric sources, and
        /// altunit is 1 for feet and 0 for metres, so a GPS/Meter mode writes showgpsalt=1 and
        /// altunit=0.
        /// </summary>
        public void WriteToConfigFile(StreamWriter writer)
        {
            int altsource = 0;
            if (altitudeSource == AltitudeSource.BarometricQNE) { altsource = 0; }
            else if (altitudeSource == AltitudeSource.BarometricQNH) { altsource = 0; }
            else if (altitudeSource == AltitudeSource.GPS) { altsource = 1; }

            int altunit=0;
            if (altitudeUnit == AltitudeUnit.Feet) { altunit = 1; }
            else if (altitudeUnit == AltitudeUnit.Meter) { altunit = 0; }

            writer.WriteLine("showgpsalt={0}",altsource.ToString());
            writer.WriteLine("altunit={0}", altunit.ToString());
        }
        
        #region IEquatable<AltitudeMode> member
        /// <summary>
        /// Compares source and unit only, so a mode is matched by its settings and not by its
        /// label. A "GPS, Feet" mode equals any other GPS/Feet mode whatever its name.
        /// </summary>
        public bool Equals(AltitudeMode other)
        {
            if (altitudeSource != other.altitudeSource)
                return false;
            if (altitudeUnit != other.altitudeUnit)
                return false;
            return true;
        }
        #endregion

        public enum AltitudeSource { GPS, BarometricQNE, BarometricQNH };
        public enum AltitudeUnit { Feet, Meter };
    }
}
