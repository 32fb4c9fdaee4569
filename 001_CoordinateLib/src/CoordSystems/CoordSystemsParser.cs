/*
 * Loads coordinate-system definitions from an XML document and turns each one into a CoordSystem
 * with its datum and projection parameters parsed. XmlModel and CoordSystemXml mirror the XML
 * shape for XmlSerializer. The stream overload deserializes them, then the string overload
 * converts each entry's comma-separated parameter lines into Params objects. Each system and the
 * returned directory carry the document's Version.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using CoordinateLib.Core;
using CoordinateLib.Enums;

namespace CoordinateLib.CoordSystems
{
    [XmlRoot("CoordSystems", IsNullable = false)]
    public class XmlModel
    {
        public string Version { get; set; }

        /// <summary>
        /// Read as a Systems element that holds one CoordSystem element per entry.
        /// </summary>
        [XmlArrayItem("CoordSystem")]
        public List<CoordSystemXml> Systems { get; set; }
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class CoordSystemXml
    {
        public string Name { get; set; }

        public string GridSys { get; set; }

        public string DatumParam { get; set; }
        
        public string GridSysParam { get; set; }
        
        public string Format { get; set; }
    }

    public class CoordSystemsParser
    {
        public CoordSystemDirectory
            Parse(string fileName = "CoordSystems.xml")
        {
            // The file is opened read-only and is closed when parsing ends, even if parsing
            // throws.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Parse(stream);
            }
        }

        public CoordSystemDirectory Parse(System.IO.Stream stream)
        {
            var result = new CoordSystemDirectory();

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(XmlModel));
            XmlModel model = (XmlModel)xmlSerializer.Deserialize(stream);

            foreach (var coord in model.Systems)
            {
                result.Add(Parse(coord.Name, model.Version, coord.Format, coord.GridSys, coord.GridSysParam, coord.DatumParam));
            }
            result.Version = model.Version;
            return result;
        }

        /// <summary>
        /// Numbers are parsed with the invariant culture, so decimals must use '.' whatever the
        /// machine locale. A malformed number throws FormatException.
        /// </summary>
        public CoordSystem Parse(string name, string version, string format, string gridSys, string gridSysParam, string datumParam)
        {
            var invariantCulture = CultureInfo.InvariantCulture;
            var result = new CoordSystem();
            result.Name = name;
            result.Format = format;
            result.Version = version;
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a GridSys member.
            result.GridSys = (GridSys)System.Enum.Parse(typeof(GridSys), gridSys);

            result.DatumParamLine = "";
            result.GridSysParamLine = "";
           
            if (!string.IsNullOrEmpty(datumParam))
            {
                result.DatumParamLine = datumParam;
                var parts = datumParam.Split(',');
                // Ten or more fields means nine Helmert numbers followed by the datum name at
                // index 9. Fewer than nine means five Molodensky numbers followed by the name at
                // index 5, so at least six fields are needed, and fewer throws
                // IndexOutOfRangeException. Exactly nine fields matches neither branch, so no
                // datum transformation is set.
                if (parts.Length >= 10)
                {
                    result.CoordDattransParams = new Params.CoordDattransParams(
                        double.Parse(parts[0], invariantCulture),
                        double.Parse(parts[1], invariantCulture),
                        double.Parse(parts[2], invariantCulture),
                        double.Parse(parts[3], invariantCulture),
                        double.Parse(parts[4], invariantCulture),
                        double.Parse(parts[5], invariantCulture),
                        double.Parse(parts[6], invariantCulture),
                        double.Parse(parts[7], invariantCulture),
                        double.Parse(parts[8], invariantCulture));
                    result.DatumName = parts[9];
                } else if (parts.Length > 0 && parts.Length < 9)
                {
                    result.CoordDattransParams = new Params.CoordDattransParams(
                        double.Parse(parts[0], invariantCulture),
                        double.Parse(parts[1], invariantCulture),
                        double.Parse(parts[2], invariantCulture),
                        double.Parse(parts[3], invariantCulture),
                        double.Parse(parts[4], invariantCulture));
                    result.DatumName = parts[5];
                }
            }

            if (!string.IsNullOrEmpty(gridSysParam))
            {
                result.GridSysParamLine = gridSysParam;
                var parts = gridSysParam.Split(',');
                // Split always returns at least one element, so this branch runs whenever the text
                // is non-empty. The fields are k0, long0, lat0, fe and fn in that order, and fewer
                // than five throws IndexOutOfRangeException.
                if (parts.Length > 0)
                {
                    result.CoordTmPartialParams = new Params.CoordTmPartialParams(
                        double.Parse(parts[0], invariantCulture),
                        double.Parse(parts[1], invariantCulture),
                        double.Parse(parts[2], invariantCulture),
                        double.Parse(parts[3], invariantCulture),
                        double.Parse(parts[4], invariantCulture));
                }
            }
            // A null argument yields the WGS84 ellipsoid. Otherwise the result is WGS84 adjusted
            // by the parsed d_a and d_f.
            result.CoordDatumParams = new Params.CoordDatumParams(result.CoordDattransParams);
            return result;
        }
    }
}
