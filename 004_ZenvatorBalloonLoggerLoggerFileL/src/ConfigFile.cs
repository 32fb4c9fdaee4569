/*
 * Collects logger settings and writes them as key=value lines to a text file. Each property setter
 * records that its value was given, and Save writes only those values. A setting that was never
 * assigned is therefore left out of the file rather than written as a default. Unit and format
 * objects write their own keys, while the coordinate system is written here through
 * WriteCoordSystem.
 */
using System;
using System.IO;
using CoordinateLib;
using CoordinateLib.CoordSystems;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class ConfigFile
    {
        private int pilotId;
        /// <summary>
        /// Each has-flag belongs to the field above it and turns true once the property is set,
        /// even when the value set equals the default.
        /// </summary>
        private bool hasPilotId = false;
        private int utcShift;
        private bool hasUtcShift = false;
        private int loggerinterval;
        private bool hasLoggerinterval = false;
        private AltitudeMode altitudeMode;
        private bool hasAltitudeMode = false;
        private CoordSystem coordSystem = null;
        private bool hasCoordSystem = false;
        private bool multiDrop;
        private bool hasMultiDrop = false;
        private QNHUnit qnhUnit;
        private bool hasQnhUnit = false;
        private DeclarationFormat declFormat;
        private bool hasDeclFormat = false;
        private SpeedUnit speedUnit;
        private bool hasSpeedUnit = false;
        private VarioUnit varioUnit;
        private bool hasVarioUnit = false;

        public ConfigFile()
        {
        }

        /// <summary>
        /// Getters return the field default (0, false or null) when nothing was set; only Save
        /// looks at the has-flags.
        /// </summary>
        public int PilotId
        {
            get
            {
                return pilotId;
            }
            set
            {
                pilotId = value;
                hasPilotId = true;
            }
        }

        public int UtcShift
        {
            get
            {
                return utcShift;
            }
            set
            {
                utcShift = value;
                hasUtcShift = true;
            }
        }

        public int LoggerInterval
        {
            get
            {
                return loggerinterval;
            }
            set
            {
                loggerinterval = value;
                hasLoggerinterval = true;
            }
        }

        public AltitudeMode AltitudeMode 
        {
            get
            {
                return altitudeMode;
            }
            set
            {
                altitudeMode = value;
                hasAltitudeMode = true;
            }
        }

        public CoordSystem CoordSystem
        {
            get
            {
                return coordSystem;
            }
            set
            {
                coordSystem = value;
                hasCoordSystem = true;
            }
        }

        public bool MultiDrop
        {
            get
            {
                return multiDrop;
            }
            set
            {
                multiDrop = value;
                hasMultiDrop = true;
            }
        }

        public QNHUnit QNHUnit
        {
            get
            {
                return qnhUnit;
            }
            set
            {
                qnhUnit = value;
                hasQnhUnit = true;
            }
        }

        public DeclarationFormat DeclFormat
        {
            get
            {
                return declFormat;
            }
            set
            {
                declFormat = value;
                hasDeclFormat = true;
            }
        }

        public VarioUnit VarioUnit
        {
            get
            {
                return varioUnit;
            }
            set
            {
                varioUnit = value;
                hasVarioUnit = true;
            }
        }

        public SpeedUnit SpeedUnit
        {
            get
            {
                return speedUnit;
            }
            set
            {
                speedUnit = value;
                hasSpeedUnit = true;
            }
        }

        /// <summary>
        /// Needs a non-null coordinate system. It writes the grid system as its enum number,
        /// followed by the grid and datum parameter strings taken from CoordSystem.
        /// </summary>
        public void WriteCoordSystem(StreamWriter sw)
        {
            sw.WriteLine("gridsystem={0}", ((int)coordSystem.GridSys).ToString());
            sw.WriteLine("gridsysparam={0}", coordSystem.GetGridSysParam());
            sw.WriteLine("mapdatum={0}", coordSystem.GetDatumParam());
        }

        public void Save(string filename)
        {
            // The false argument overwrites any existing file instead of appending to it.
            using (StreamWriter sw = new StreamWriter(filename, false))
            {
                // The leading line starts with # and records the local time in the general
                // date/time format.
                sw.WriteLine("# generated: " + DateTime.Now.ToString("G"));
                if (hasPilotId) { sw.WriteLine("pilotid={0}", pilotId.ToString()); }
                if (hasUtcShift) { sw.WriteLine("utcshift={0}", utcShift.ToString()); }
                if (hasLoggerinterval) { sw.WriteLine("loggerinterval={0}", loggerinterval.ToString()); }
                if (hasMultiDrop) 
                {
                    // The bool is written as 1 or 0.
                    int multidrop = 0;
                    if (multiDrop) { multidrop = 1; }
                    sw.WriteLine("multidrop={0}", multidrop.ToString()); 
                }
                // A property set to null still has its flag set, but the null check skips it, so
                // nothing is written for it.
                if (hasAltitudeMode && altitudeMode != null) { altitudeMode.WriteToConfigFile(sw); }
                if (hasCoordSystem && coordSystem != null) { WriteCoordSystem(sw); }
                // Keys come out in the order of these lines, not in the order the properties were
                // set.
                if (hasQnhUnit && qnhUnit != null) { qnhUnit.WriteToConfigFile(sw); }
                if (hasDeclFormat && declFormat != null) { declFormat.WriteToConfigFile(sw); }
                if (hasSpeedUnit && speedUnit != null) { speedUnit.WriteToConfigFile(sw); }
                if (hasVarioUnit && varioUnit != null) { varioUnit.WriteToConfigFile(sw); }
            }
        }
    }
}
