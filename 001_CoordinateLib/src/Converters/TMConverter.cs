/*
 * Projects latitude and longitude onto a transverse Mercator grid described by a CoordSystem,
 * optionally shifting the datum first. The constructor captures the datum-shift, datum and TM
 * parameters once and reuses them for every call. Each Convert truncates the input to seven
 * decimals, applies the Molodensky or Helmert shift named by the shift parameters' formula, then
 * projects. It finally splits each axis into a hemisphere letter and a non-negative magnitude. The
 * explicit IConverter members format or copy that output.
 */
using System;
using CoordinateLib.Core;
using static CoordinateLib.Core.Params;
using CoordinateLib.CoordSystems;
using CoordinateLib.Enums;

namespace CoordinateLib.Converters
{
    public class TMConverter : IConverter
    {       
        private readonly CoordDattransParams coordDattransParams;
        private readonly CoordDatumParams coordDatumParams;
        /// <summary>
        /// A default-constructed datum, passed as the source datum to both shift formulas.
        /// </summary>
        private readonly CoordDatumParams coordDatumParamsWgs84;
        private readonly CoordTmParams coordTmParams;

        public struct TmCoordinates
        {
            public char EastWestHemisphere;
            public double EastWestCoordinate;
            public char NorthSouthHemisphere;
            public double NorthSouthCoordinate;
        }

        /// <summary>
        /// CoordTmParams is built from the system's partial TM parameters combined with its datum,
        /// so it must follow the datum assignment.
        /// </summary>
        public TMConverter(CoordSystem coordSystem)
        {
            coordDattransParams      = coordSystem.CoordDattransParams;
            coordDatumParamsWgs84    = new CoordDatumParams();
            coordDatumParams         = coordSystem.CoordDatumParams;
            coordTmParams            = new CoordTmParams(coordSystem.CoordTmPartialParams, coordDatumParams);
        }

        /// <summary>
        /// Invalid input skips the projection and returns fixed zero lines with an empty zone.
        /// </summary>
        CoordinatesData IConverter.Convert(double latitude, double longitude, double altitude, bool is_valid)
        {
            if(!is_valid)
            {
                return new CoordinatesData()
                {
                    Zone = "",
                    Line1 = "N00000000",
                    Line2 = "E00000000"
                };
            }
            var converted_tm = Convert(latitude, longitude, altitude);
            // Each line is the hemisphere letter, a space, then the magnitude truncated and
            // zero-padded to eight digits. For example, 'E' and 512345.9 give "E 00512345".
            return new CoordinatesData()
            {
                Zone = "",
                Line1 = string.Format("{0} {1}", converted_tm.EastWestHemisphere, ((long)(converted_tm.EastWestCoordinate)).ToString("00000000")),
                Line2 = string.Format("{0} {1}", converted_tm.NorthSouthHemisphere, ((long)(converted_tm.NorthSouthCoordinate)).ToString("00000000"))
            };
        }


        /// <summary>
        /// Returns only the magnitudes, so the hemisphere letter is dropped and both values are
        /// non-negative.
        /// </summary>
        CoordinatesNumericData IConverter.ConvertNumeric(double latitude, double longitude, double altitude)
        {
            var converted_tm = Convert(latitude, longitude, altitude);
            return new CoordinatesNumericData()
            {
                Easting = converted_tm.EastWestCoordinate,
                Northing = converted_tm.NorthSouthCoordinate
            };
        }


        /// <summary>
        /// Convert from latitude, longitude and altitude to TM
        /// </summary>
        public TmCoordinates Convert(double latitude, double longitude, double altitude)
        {
            // Truncates to seven decimal places. For example, 51.123456789 times 1e7 becomes
            // 511234567, and dividing back gives 51.1234567; negative values truncate toward zero.
            long scale = 10000000;
            latitude = (long)(latitude * scale) / (double)scale;
            longitude = (long)(longitude * scale) / (double)scale;

            // Fast and simple Molodensky transform to change wgs84 into something close to TM/OSGB80

            if (coordDattransParams?.formula == Params.COORD_DATTRANS_MA)
            {
                // A null coordDattransParams makes both formula checks false, so the coordinates
                // go to the projection unshifted.
                CoordFunctions.coord_molodensky_abridged(coordDattransParams, coordDatumParamsWgs84, latitude, longitude, out latitude, out longitude);
            }
            else if (coordDattransParams?.formula == Params.COORD_DATTRANS_HELMERT)
            {
                 // Unlike Molodensky, Helmert is also given the target datum and the altitude.
                 CoordFunctions.coord_helmert(coordDattransParams, coordDatumParams, coordDatumParamsWgs84, latitude, longitude, altitude, out latitude, out longitude);
            }

            // Projects the possibly shifted latitude and longitude with the system's datum and TM
            // parameters.
            CoordFunctions.coord_transverse_mercator_convert(coordDatumParams, coordTmParams, latitude, longitude, out double easting, out double northing);

            char EastWestHemisphere = getHemisphereLetter(ref easting, "EW");

            char NorthSouthHemisphere = getHemisphereLetter(ref northing, "NS");

            return new TmCoordinates()
            {
                EastWestHemisphere = EastWestHemisphere,
                EastWestCoordinate = easting,
                NorthSouthHemisphere = NorthSouthHemisphere,
                NorthSouthCoordinate = northing
            };
        }

        /// <summary>
        /// Values above 99999999 are reset to 0, and 0 takes the second letter because it is not
        /// positive. Negative values are flipped positive and also take the second letter. For
        /// example, -1234.5 with "EW" becomes 1234.5 and 'W'.
        /// </summary>
        private char getHemisphereLetter(ref double pos, string signs)
        {
            if (pos > 99999999) { pos = 0; }
            if (pos > 0) { return signs[0]; }
            pos = pos * -1;
            return signs[1];
        }
    }
}
