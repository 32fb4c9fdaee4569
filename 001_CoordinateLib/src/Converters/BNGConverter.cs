/*
 * Converts WGS84 latitude and longitude to a National Grid style reference: two letters naming a
 * 100 km square, plus an easting and northing inside that square. The point is first shifted onto
 * the system's local datum by the Molodensky or Helmert routine in CoordFunctions, then projected
 * with the transverse Mercator series, then split into square and remainder. The ellipsoid and
 * projection parameters are built once in the constructor and reused read-only on every call.
 */
using System;
using CoordinateLib.Core;
using CoordinateLib.CoordSystems;
using Params = CoordinateLib.Core.Params;

namespace CoordinateLib.Converters
{
    public class BNGConverter : IConverter
    {
        private readonly Params.CoordDattransParams coordDattransParams;
        private readonly Params.CoordDatumParams coordDatumParams;
        private readonly Params.CoordDatumParams coordDatumParamsWgs84;
        private readonly Params.CoordTmParams coordTmParams;

        public BNGConverter(CoordSystem coordSystem)
        {
            // The parameterless datum is the WGS84 ellipsoid, the source of the shift.
            // coordDatumParams is the target ellipsoid, used by both the shift and the projection.
            coordDatumParamsWgs84 = new Params.CoordDatumParams();
            coordDattransParams = coordSystem.CoordDattransParams;
            coordDatumParams = coordSystem.CoordDatumParams;
            coordTmParams = new Params.CoordTmParams(coordSystem.CoordTmPartialParams, this.coordDatumParams);
        }

        /// <summary>
        /// Strings are plain decimals, not zero-padded, so an easting of 345 becomes "345". A point
        /// outside the grid yields Zone "" with "0" and "0".
        /// </summary>
        CoordinatesData IConverter.Convert(double latitude, double longitude, double altitude, bool is_valid)
        {
            // An invalid fix gets fixed placeholder text and is not converted.
            if (!is_valid) {
                return new CoordinatesData {
                    Zone = "00",
                    Line1 = "00000",
                    Line2 = "00000"
                };
            }

            var result = Convert(latitude, longitude, altitude);
            return new CoordinatesData
            {
                Zone = result.bng_zone ?? "",
                Line1 = string.Format("{0}", result.easting),
                Line2 = string.Format("{0}", result.northing)
            };
        }

        /// <summary>
        /// This path has no is_valid check, so every call is projected.
        /// </summary>
        CoordinatesNumericData IConverter.ConvertNumeric(double latitude, double longitude, double altitude)
        {
            var result = Convert(latitude, longitude, altitude);
            return new CoordinatesNumericData
            {
                Zone = result.bng_zone ?? "",
                Easting = result.easting,
                Northing = result.northing
            };
        }

        public BngCoordinates Convert(double latitude, double longitude, double altitude)
        {
            BngCoordinates result;
            long i_easting, i_northing;
            string bng_zone;
            double temp_easting, temp_northing;
            long zone_e, zone_n, nzone_e, nzone_n;

            var temp_lat = latitude;
            var temp_long = longitude;
            // With any other formula, including COORD_DATTRANS_NONE, the input degrees go to the
            // projection unchanged.
            if (coordDattransParams.formula == Params.COORD_DATTRANS_MA)
            {
                CoordFunctions.coord_molodensky_abridged(coordDattransParams, coordDatumParamsWgs84, latitude, longitude, out temp_lat, out temp_long);
            }
            else if (coordDattransParams.formula == Params.COORD_DATTRANS_HELMERT)
            {
                CoordFunctions.coord_helmert(coordDattransParams, coordDatumParams, coordDatumParamsWgs84, latitude, longitude, altitude, out temp_lat, out temp_long);
            }

            CoordFunctions.coord_transverse_mercator_convert(coordDatumParams, coordTmParams, temp_lat, temp_long, out temp_easting, out temp_northing);

            // Floor, so a point west or south of the origin gives square -1 and falls outside.
            zone_e = (long)Math.Floor(temp_easting / 100000.0);
            zone_n = (long)Math.Floor(temp_northing / 100000.0);

            // Valid squares run 0–7 east and 0–12 north of the false origin, a grid 800 km by 1300
            // km. Anything else returns zeros and an empty zone.
            if (zone_e < 0 || zone_e > 7 || zone_n < 0 || zone_n > 12)
            {
                result = new BngCoordinates();
                result.easting = 0L;
                result.northing = 0L;
                result.bng_zone = "";
                return result;
            }

            // Calculate the NGR zone ne (indices start with 0)
            // i.e. old BNG zone 'SE' = nzone 43
            // easting = A
            nzone_e = 19 - zone_n - ((19 - zone_n) % 5) + ((zone_e + 10) / 5);
            // and give new NGR character ...        
            // northing = R
            nzone_n = ((19 - zone_n) * 5) % 25 + (zone_e % 5);

            // Worked example: easting 450000 and northing 450000 give zone_e 4 and zone_n 4. Then
            // nzone_e = 15 − 0 + 2 = 17 and nzone_n = 75 % 25 + 4 = 4. The skip below raises 17 to
            // 18, so the letters are 65+18 'S' and 65+4 'E', and the remainders are 50000 and
            // 50000.
            if (nzone_e > 7)
            {
                // I is never used
                nzone_e++;
            }

            // The second letter gets the same skip: any index of 8 or more moves up by one, so
            // index 8 becomes 'J'.
            if (nzone_n > 7)
            {
                nzone_n++;
            }

            long firstLetter = 65 + nzone_e;
            long secondLetter = 65 + nzone_n;
            bng_zone = $"{(char)firstLetter}{(char)secondLetter}";

            // The casts truncate the fraction, so the values inside the square are whole numbers.
            i_easting = (long)temp_easting - zone_e * 100000;
            i_northing = (long)temp_northing - zone_n * 100000;

            if (i_easting > 99999L)
            {
                // should never happen!
                i_easting = 0L;
            }

            if (i_northing > 99999L)
            {
                // should never happen!
                i_northing = 0L;
            }
            return new BngCoordinates() { easting = i_easting, northing = i_northing, bng_zone = bng_zone } ;
        }
    }
}
