/*
 * Returns the input degrees without projection. As text, they are rounded to five decimals in the
 * invariant culture, with Line1 the latitude and Line2 the longitude; Zone stays null and is_valid
 * is ignored. As numbers, they are returned unchanged.
 */
using System;
using CoordinateLib.Core;
using CoordinateLib.CoordSystems;
using Params = CoordinateLib.Core.Params;

namespace CoordinateLib.Converters {
    public class Passthrough : IConverter {
        public CoordinatesData Convert(double latitude, double longitude, double altitude, bool is_valid)
        {
            return new CoordinatesData
            {
                Line1 = Math.Round(latitude, 5).ToString(System.Globalization.CultureInfo.InvariantCulture),
                Line2 = Math.Round(longitude, 5).ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        public CoordinatesNumericData ConvertNumeric(double latitude, double longitude, double altitude)
        {
            // Latitude goes in Easting and longitude in Northing.
            return new CoordinatesNumericData
            {
                Easting = latitude,
                Northing = longitude
            };
        }
    }
}
