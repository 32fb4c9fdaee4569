/*
 * Computes UTM zone number, band letter, easting and northing from latitude and longitude, after
 * an optional datum shift chosen by the CoordSystem's shift parameters. coord_utm_convert does the
 * work: it shifts, picks the zone through coord_utm_getzone, derives that zone's central meridian
 * and evaluates the projection series. The public Convert and the explicit IConverter.Convert
 * return truncated integer strings. ConvertNumeric returns the raw doubles, with the zone also
 * split into number and letter.
 */
using System;
using CoordinateLib.Converters;
using CoordinateLib.Core;
using static CoordinateLib.Core.Params;
using CoordinateLib.CoordSystems;
using CoordinateLib.Enums;

namespace CoordinateLib.Converters
{
    public class UTMConverter : IConverter
    {
        static char[] nzones = new char[] { 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X' };

        private readonly CoordDattransParams coordDattransParams;
        private readonly CoordDatumParams coordDatumParams;
        private readonly CoordUtmParams coordUtmParams;
        private readonly CoordDatumParams coordDatumParamsWgs84;
        
        public UTMConverter(CoordSystem coordSystem)
        {
            coordDatumParamsWgs84 = new CoordDatumParams();
            coordDattransParams = coordSystem.CoordDattransParams;
            coordDatumParams = coordSystem.CoordDatumParams;
            // The UTM parameters derive from the system datum, so it is assigned first.
            coordUtmParams = new CoordUtmParams(coordDatumParams);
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
            var converted_utm = Convert(latitude, longitude, altitude);
            // The zone text joins number and letter, for example 32 and 'U' give "32U".
            return new CoordinatesData() 
            {
                Zone = string.Format("{0}{1}", converted_utm.utm_zone.zone, converted_utm.utm_zone.nzone),
                Line1 = converted_utm.easting,
                Line2 = converted_utm.northing
            };
        }

        CoordinatesNumericData IConverter.ConvertNumeric(double latitude, double longitude, double altitude)
        {
            // Calls coord_utm_convert directly, so the easting and northing keep their fractional
            // parts.
            var converted_utm = coord_utm_convert(latitude, longitude, altitude);
            return new CoordinatesNumericData() 
            {
                NumericZone = converted_utm.utm_zone.zone,
                Sign = converted_utm.utm_zone.nzone.ToString(),
                Zone = string.Format("{0}{1}", converted_utm.utm_zone.zone, converted_utm.utm_zone.nzone),
                Easting = converted_utm.easting,
                Northing = converted_utm.northing
            };
        }

        /// <summary>
        /// The int casts truncate toward zero, so 512345.9 becomes "512345".
        /// </summary>
        public UtmCoordinatesFormated Convert(double latitude, double longitude, double altitude = 0.00)
        {
            var converted_utm = coord_utm_convert(latitude, longitude, altitude);
            return new UtmCoordinatesFormated()
            {
                utm_zone = converted_utm.utm_zone,
                easting = ((int)converted_utm.easting).ToString(),
                northing = ((int)converted_utm.northing).ToString()
            };
        }
        /// <summary>
        /// The datum shift replaces latitude and longitude before anything else, so the hemisphere,
        /// zone and series all use the shifted values.
        /// </summary>
        private UtmCoordinates coord_utm_convert(double latitude, double longitude, double altitude)
        {
            var dattransParams = coordDattransParams;
            var datumParams = coordDatumParams;
            var utmParams = coordUtmParams;

            /* Fast and simple Molodensky transform to change wgs84
              into something close to OSGB80 */

            if (dattransParams?.formula == Params.COORD_DATTRANS_MA)
            {
                CoordFunctions.coord_molodensky_abridged(dattransParams, coordDatumParamsWgs84, latitude, longitude, out latitude, out longitude);
            }
            else if (dattransParams?.formula == Params.COORD_DATTRANS_HELMERT)
            {
                CoordFunctions.coord_helmert(dattransParams, datumParams, coordDatumParamsWgs84, latitude, longitude, altitude, out latitude, out longitude);
            }

            double utm_x0 = 0;
            // Southern latitudes get a 10,000,000 false northing, which keeps northings positive
            // below the equator.
            if (latitude < 0)
            {
                utm_x0 = 10000000;
            }

            UtmZone utmzone = coord_utm_getzone(latitude, longitude);

            // The central meridian sits in the middle of the zone's 6-degree strip: zone 31 gives
            // 3, zone 32 gives 9, zone 30 gives -3. A zone forced to 32 by the exception below
            // therefore projects around 9 degrees.
            double lon0 = (utmzone.zone - 30) * 6 - 3;
            double p_lambda = longitude / 180.0 * Math.PI;
            double p_phi = latitude / 180.0 * Math.PI;
            double lambda0 = lon0 / 180 * Math.PI;
            double cos_p_phi = Math.Cos(p_phi);
            double tan_p_phi = Math.Tan(p_phi);
            double sin_p_phi = Math.Sin(p_phi);
            // A is the longitude offset from the central meridian in radians, scaled by
            // cos(latitude); the series below are powers of it.
            double A = (p_lambda - lambda0) * cos_p_phi;
            double tan_p_phi2 = tan_p_phi * tan_p_phi;
            double eta2 = datumParams.e2 / (1 - datumParams.e2) * cos_p_phi * cos_p_phi;
            double xi = datumParams.a / Math.Sqrt(1 - datumParams.e2 * sin_p_phi * sin_p_phi);
            // s is the meridian distance: a series in multiples of the latitude using Mh1 to Mh4
            // from utmParams, scaled by the semi-major axis a.
            double s = datumParams.a * (utmParams.Mh1 * p_phi - utmParams.Mh2 * Math.Sin(2 * p_phi) + utmParams.Mh3 * Math.Sin(4 * p_phi) - utmParams.Mh4 * Math.Sin(6 * p_phi));
            double A2 = A * A;
            double A3 = A2 * A;
            double A4 = A2 * A2;
            double A5 = A2 * A3;
            double A6 = A3 * A3;

            // Easting adds the 500,000 false easting to the scaled series, and northing adds the
            // hemisphere offset. Both series use the 0.9996 scale factor.
            return new UtmCoordinates()
            {
                utm_zone = utmzone,
                easting = 500000.0 + 0.9996 * xi * (A + (1 - tan_p_phi2 + eta2) * A3 / 6 + (5 - 18 * tan_p_phi2 + tan_p_phi2 * tan_p_phi2 + 72 * eta2 - 58 * datumParams.e2_i) * A5 / 120),
                northing = utm_x0 + 0.9996 * (s + xi * tan_p_phi * (A2 / 2 + (5 - tan_p_phi2 + 9 * eta2 + 4 * eta2 * eta2) * A4 / 24 + (61 - 58 * tan_p_phi2 + tan_p_phi2 * tan_p_phi2 + 600 * eta2 - 330 * datumParams.e2_i) * A6 / 720))
            };
        }


       

        /// <summary>
        /// Zones count in 6-degree strips from zone 31 at longitude 0. For example, longitude 7
        /// gives floor(1.17)+31 = 32, and longitude -3.5 gives 30 - 0 = 30.
        /// </summary>
        private UtmZone coord_utm_getzone(double latitude, double longitude)
        {

            UtmZone utmZone = new UtmZone();

            int nlettnum;
            if (longitude < 0)
            {
                nlettnum = (int)Math.Floor((-1 * longitude) / 6);
                utmZone.zone = 30 - nlettnum;
            }
            else
            {
                nlettnum = (int)Math.Floor((longitude) / 6);
                utmZone.zone = (nlettnum) + 31;
            }
            if (latitude < 0)
            {
                // Southern bands count down from index 9 ('M'). For example, latitude -10 gives
                // floor(1.25) = 1, which is index 8 ('L').
                nlettnum = (int)Math.Floor((-1 * latitude) / 8);
                utmZone.nzone = nzones[9 - nlettnum];
            }
            else
            {
                // A latitude of 47 gives floor(5.875)=5, which is index 15 ('T'). Band 'X' spans
                // 72 to 84, so 80 or above stays at index 19. An equator latitude of 0 maps to
                // 'N'.
                nlettnum = (int)Math.Floor((latitude) / 8);
                utmZone.nzone = nzones[Math.Min(nlettnum + 10, 19)];
            }
            /* Take care of exceptional Zone 32V */
            if ((latitude >= 56.0 && latitude < 64.0) && (longitude > 3.0 && longitude < 12.0))
            {
                utmZone.zone = 32;
            }
            return utmZone;
        }
    }

}
