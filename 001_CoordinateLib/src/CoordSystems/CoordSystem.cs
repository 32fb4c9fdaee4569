using CoordinateLib.Core;
using CoordinateLib.Enums;

namespace CoordinateLib.CoordSystems
{
    /// <summary>
    /// One coordinate system of CoordSystems.xml: its grid, its datum shift and its projection
    /// parameters, as CoordSystemsParser reads them.
    /// </summary>
    public class CoordSystem
    {
        public string Name { get; set; }
        public string Format { get; set; }
        public string Version { get; set; }
        public GridSys GridSys { get; set; }

        /// <summary>The datum text as read from the file, e.g. "0,0,0,0,0,WGS84".</summary>
        public string DatumParamLine { get; set; }
        /// <summary>The projection text as read from the file: k0,long0,lat0,fe,fn.</summary>
        public string GridSysParamLine { get; set; }
        public string DatumName { get; set; }

        public Params.CoordDattransParams CoordDattransParams { get; set; }
        public Params.CoordDatumParams CoordDatumParams { get; set; } = new Params.CoordDatumParams();
        public Params.CoordTmPartialParams CoordTmPartialParams { get; set; }

        /// <summary>Column header of the converters' Line1.</summary>
        public string Line1Header
        {
            get
            {
                if (GridSys != GridSys.LATLONG) { return "Easting"; }
                return Format == "DM" ? "Longitude" : "Latitude";
            }
        }

        /// <summary>Column header of the converters' Line2.</summary>
        public string Line2Header
        {
            get
            {
                if (GridSys != GridSys.LATLONG) { return "Northing"; }
                return Format == "DM" ? "Latitude" : "Longitude";
            }
        }

        public string GetGridSysParam()
        {
            return GridSysParamLine;
        }

        public string GetDatumParam()
        {
            return DatumParamLine;
        }

        /// <summary>UTM grid on the WGS84 datum, with no datum shift.</summary>
        public static CoordSystem CreateUtmWGS84()
        {
            return new CoordSystem
            {
                Name = "UTM WGS84",
                GridSys = GridSys.UTM,
                DatumName = "WGS84",
                DatumParamLine = "",
                GridSysParamLine = ""
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as CoordSystem;
            return other != null &&
                   Name == other.Name &&
                   Format == other.Format &&
                   GridSys == other.GridSys &&
                   DatumParamLine == other.DatumParamLine &&
                   GridSysParamLine == other.GridSysParamLine;
        }

        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode() ^ GridSys.GetHashCode();
        }
    }
}
