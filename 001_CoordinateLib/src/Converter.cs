/*
 * Routes geographic coordinates in degrees to a format-specific converter chosen from a
 * CoordSystem's grid system and format, and caches that converter per Converter instance. Every
 * public Convert or ConvertNumeric call goes through GetConverter, which builds a new converter
 * only when a different system is passed. Passing null reuses the cached converter, so either the
 * constructor or the first call must supply a system. Calls are serialized by one static lock
 * shared by all instances, and results come back as CoordinatesData text lines or
 * CoordinatesNumericData numbers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CoordinateLib.CoordSystems;
using CoordinateLib.Converters;

namespace CoordinateLib
{
    public class Converter
    {
        private CoordSystem _selectedCoordSystem;
        private IConverter _converter;
        /// <summary>
        /// Static, so calls on every Converter instance wait on the same lock, even though each
        /// instance holds its own cached converter.
        /// </summary>
        private static Object _sync = new Object();

        /// <summary>
        /// Leaves no converter cached, so the first conversion must pass a coordinate system or it
        /// throws ArgumentException.
        /// </summary>
        public Converter()
        {
        }
        
        public Converter(CoordSystem coordSystem)
        {
            // Builds and caches the converter up front, so an unsupported grid system fails here
            // instead of at the first conversion.
            GetConverter(coordSystem);
        }

        /// <summary>
        /// The two-coordinate overloads pass altitude 0. is_valid is forwarded so a converter can
        /// emit its placeholder output for an invalid fix.
        /// </summary>
        public CoordinatesData Convert(double latitude, double longitude, CoordSystem coordSystem = null, bool is_valid = true)
        {
            lock (_sync)
            {
                return GetConverter(coordSystem).Convert(latitude, longitude, 0, is_valid);
            }
        }

        public CoordinatesData Convert(double latitude, double longitude, double altitude, CoordSystem coordSystem = null, bool is_valid = true)
        {
            lock (_sync)
            {
                return GetConverter(coordSystem).Convert(latitude, longitude, altitude, is_valid);
            }
        }

        /// <summary>
        /// Throws NotSupportedException when the cached converter is the DM one, because its
        /// ConvertNumeric always throws.
        /// </summary>
        public CoordinatesNumericData ConvertNumeric(double latitude, double longitude, CoordSystem coordSystem = null)
        {
            lock (_sync)
            {
                return GetConverter(coordSystem).ConvertNumeric(latitude, longitude, 0);
            }
        }

        public CoordinatesNumericData ConvertNumeric(double latitude, double longitude, double altitude, CoordSystem coordSystem = null)
        {
            lock (_sync)
            {
                return GetConverter(coordSystem).ConvertNumeric(latitude, longitude, altitude);
            }
        }

        /// <summary>
        /// A non-null system that differs from the cached one, by the != comparison, replaces the
        /// converter. Null or the same system returns the cached converter.
        /// </summary>
        private IConverter GetConverter(CoordSystem coordSystem)
        {
            if (coordSystem != null)
            {
                if (coordSystem != _selectedCoordSystem || _converter == null)
                {
                    _selectedCoordSystem = coordSystem;
                    switch (coordSystem.GridSys)
                    {
                        case Enums.GridSys.LATLONG:
                            // The comparison is case-sensitive, so only exactly "DM" selects
                            // degrees-and-minutes text. Any other value, including null, falls
                            // back to plain decimal degrees.
                            if (coordSystem.Format == "DM")
                            {
                                _converter = new DMConverter();
                            }
                            else
                            {
                                _converter = new Passthrough();
                            }
                            break;
                        case Enums.GridSys.UTM:
                            _converter = new UTMConverter(coordSystem);
                            break;
                        case Enums.GridSys.SWISS:
                            _converter = new SwissConverter();
                            break;
                        case Enums.GridSys.BNG:
                            _converter = new BNGConverter(coordSystem);
                            break;
                        case Enums.GridSys.USER_TM:
                            _converter = new TMConverter(coordSystem);
                            break;
                        default:
                            throw new IndexOutOfRangeException("Coordinate system not supported (" + coordSystem.Name + ")");
                    }
                }
            }

            if (_converter == null)
            {
                throw new ArgumentException("Coordinate system missing");
            }

            return _converter;
        }
    }
    
    public struct CoordinatesData
    {
        public string Zone { get; set; }

        public string Line1 { get; set; }
        public string Line2 { get; set; }

        /// <summary>
        /// Example: Zone "SE" and Line1 "12345" give "SE 12345".
        /// </summary>
        public string ZoneLine1
        {
            get
            {
                // A null Zone (left so by the decimal-degree passthrough) is joined like "".
                if (!string.IsNullOrEmpty(Zone))
                {
                    return Zone + " " + Line1;
                }
                return Line1;
            }
        }
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public struct CoordinatesNumericData
    {
        public string Zone { get; set; }

        public int NumericZone { get; set; }

        public string Sign { get; set; }

        public double Easting { get; set; }
        public double Northing { get; set; }
    }
}
