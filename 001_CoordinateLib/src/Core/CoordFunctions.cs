/*
 * Geodetic routines used by the grid converters: two datum shifts that move a latitude and
 * longitude from the WGS84 ellipsoid to a local datum, and a transverse Mercator projection to
 * easting and northing. All of them take and return degrees and convert to radians internally.
 * They read the ellipsoid and projection constants from the Params objects without changing them.
 * BNGConverter calls one datum shift, chosen by the formula field, and then the projection.
 */
using System;
using CoordinateLib.Core;
using CoordinateLib.CoordSystems;
using CoordinateLib.Enums;

namespace CoordinateLib.Core
{
	public class CoordFunctions
	{
		/// <summary>
		/// Abridged Molodensky shift. It computes the latitude and longitude shifts in arc-seconds
		/// from the translations dX, dY, dZ and the ellipsoid differences d_a, d_f, using the WGS84
		/// meridian radius Rm and prime-vertical radius Re at the input latitude. It then divides
		/// by 3600 and adds the shifts in degrees. Height is ignored.
		/// </summary>
		public static void coord_molodensky_abridged(Params.CoordDattransParams coordDattransParams, Params.CoordDatumParams coordDatumParamsWgs84, double latitude, double longitude, out double lat_user, out double long_user)
        {
            var d_user = coordDattransParams;
            // Radians per arc-second, π/648000. Dividing a shift by radius × this value turns it
            // into arc-seconds.
            double SECS_TO_RAD = 4.848136811076368E-06;
            double long_rad;
            double Rm, Re, lat_rad, temp;
            double clat0, clong0, slat0, slong0;
            double slat02;
            var wgs84 = coordDatumParamsWgs84;

            long_rad = longitude / 180 * Math.PI;
            lat_rad = latitude / 180 * Math.PI;
            slat0 = Math.Sin(lat_rad);
            clat0 = Math.Cos(lat_rad);
            clong0 = Math.Cos(long_rad);
            slong0 = Math.Sin(long_rad);

            slat02 = slat0 * slat0;

            temp = Math.Pow(1.0 - wgs84.e2 * slat02, .5);
            Re = wgs84.a / temp;
            Rm = wgs84.a * (1.0 - wgs84.e2) / Math.Pow(1.0 - wgs84.e2 * slat02, 1.5);

            var dLat_calc = (
                                (-1 * d_user.dX * slat0 * clong0) -
                                (d_user.dY * slat0 * slong0) +
                                (d_user.dZ * clat0) +
                                ((wgs84.a * d_user.d_f + wgs84.f * d_user.d_a) * Math.Sin(2.0 * lat_rad))
                                ) / (Rm * SECS_TO_RAD);

            // Divides by cos(latitude), so at ±90° the divisor is zero or close to it.
            var dLong_calc = ((-1 * d_user.dX * slong0) + (d_user.dY * clong0)) / (Re * clat0 * SECS_TO_RAD);

            lat_user = latitude + dLat_calc / 3600.0;
            long_user = longitude + dLong_calc / 3600.0;
        }

        /// <summary>
        /// Seven-parameter Helmert shift. It converts the point to Earth-centred X, Y, Z on WGS84
        /// using the given height, then applies the translation, the small-angle rotations and the
        /// scale. Finally it converts back to latitude and longitude on the user ellipsoid with
        /// Bowring's closed-form formula; the resulting height is discarded.
        /// </summary>
        public static void coord_helmert(
            Params.CoordDattransParams d_user,
            Params.CoordDatumParams user,
			Params.CoordDatumParams wgs84,
            double latitude,
            double longitude,
            double height,
            out double lat_user,
            out double long_user
			)
        {
            double long0_rad = longitude / 180 * Math.PI;
            double lat0_rad = latitude / 180 * Math.PI;

            double clat0, slat0, slong0, clong0;
            slat0 = Math.Sin(lat0_rad);
            clat0 = Math.Cos(lat0_rad);
            slong0 = Math.Sin(long0_rad);
            clong0 = Math.Cos(long0_rad);

            double rn = wgs84.a / Math.Sqrt(1 - wgs84.e2 * slat0 * slat0);

            double x = (rn + height) * clat0 * clong0;
            double y = (rn + height) * clat0 * slong0;
            double z = ((1 - wgs84.e2) * rn + height) * slat0;

            // The rotations are small-angle terms in radians and s1 is a factor near 1, both
            // prepared by the Helmert CoordDattransParams constructor.
            var newX = d_user.dX + x * d_user.s1 - y * d_user.rz + z * d_user.ry;
            var newY = d_user.dY + x * d_user.rz + y * d_user.s1 - z * d_user.rx;
            var newZ = d_user.dZ - x * d_user.ry + y * d_user.rx + z * d_user.s1;

            var p = Math.Sqrt(newX * newX + newY * newY);
            // th is Bowring's auxiliary angle. e2_i is the second eccentricity squared of the user
            // ellipsoid.
            var th = Math.Atan((newZ / p) * user.a / user.b);

            var slat_user = Math.Sin(th);
            var clat_user = Math.Cos(th);

            // Atan2 keeps the longitude in (−180°, 180°] after the degree conversion below.
            long_user = Math.Atan2(newY, newX);
            lat_user = Math.Atan2((newZ + user.e2_i * user.b * slat_user * slat_user * slat_user), (p - user.e2 * user.a * clat_user * clat_user * clat_user));

            lat_user = lat_user * 180 / Math.PI;
            long_user = long_user * 180 / Math.PI;
        }

        /// <summary>
        /// Transverse Mercator by series expansion. rn_rho and rm_rho are the prime-vertical and
        /// meridian radii scaled by k0, and M_rho is the meridional arc from lat0, built from the
        /// n-series coefficients in CoordTmParams. Northing and easting are then polynomials in the
        /// longitude offset from the central meridian, up to the sixth and fifth power.
        /// </summary>
        public static void coord_transverse_mercator_convert(
			Params.CoordDatumParams d_params,
            Params.CoordTmParams tm_params, 
            double latitude, 
            double longitude, 
            out double easting, 
            out double northing)
        {
			double long_rad = longitude / 180.0 * Math.PI;
			double lat_rad = latitude / 180.0 * Math.PI;
			double clat = Math.Cos(lat_rad);
			double slat = Math.Sin(lat_rad);
			double tlat = Math.Tan(lat_rad);
			double slat2 = slat * slat;

			double rn_rho = d_params.a * tm_params.k0 / Math.Sqrt(1.0 - d_params.e2 * slat2);
			double rm_rho = d_params.a * tm_params.k0 * (1 - d_params.e2) / Math.Pow(1 - d_params.e2 * slat2, 1.5);
			// eta2 is the ratio of the two radii minus one; it appears in the higher-order terms.
			double eta2 = rn_rho / rm_rho - 1;

			double diff_lat = lat_rad - tm_params.lat0_rad;
			double sum_lat = lat_rad + tm_params.lat0_rad;

			double S_C_lat = tm_params.Ma_c * diff_lat;
			double S_C_s1 = tm_params.Mb_c * Math.Sin(diff_lat) * Math.Cos(sum_lat);
			double S_C_s2 = tm_params.Mc_c * Math.Sin(2.0 * diff_lat) * Math.Cos(2.0 * sum_lat);
			double S_C_s3 = tm_params.Md_c * Math.Sin(3.0 * diff_lat) * Math.Cos(3.0 * sum_lat);

			double M_rho = d_params.b * tm_params.k0 * (S_C_lat - S_C_s1 + S_C_s2 - S_C_s3);

			double clat3 = clat * clat * clat;
			double clat5 = clat3 * clat * clat;
			double tlat2 = tlat * tlat;
			double tlat4 = tlat2 * tlat2;

			double north_1 = M_rho + tm_params.fn;
			double north_2 = rn_rho / 2.0 * slat * clat;
			double north_3 = rn_rho / 24.0 * slat * clat3 * (5.0 - tlat2 + 9.0 * eta2);
			double north_4 = rn_rho / 720.0 * slat * clat5 * (61.0 - 58.0 * tlat2 + tlat4);
			double east_12 = rn_rho * clat;
			double east_3 = rn_rho / 6.0 * clat3 * (rn_rho / rm_rho - tlat2);
			double east_45 = rn_rho / 120.0 * clat5 * (5.0 - 18.0 * tlat2 + tlat4 + 14.0 * eta2 - 58.0 * tlat2 * eta2);

			double diff_lon = long_rad - tm_params.long0_rad;
			double diff_lon2 = diff_lon * diff_lon;
			double diff_lon3 = diff_lon2 * diff_lon;
			double diff_lon4 = diff_lon3 * diff_lon;
			double diff_lon5 = diff_lon4 * diff_lon;
			double diff_lon6 = diff_lon5 * diff_lon;

			// Worked case: on the central meridian diff_lon is 0, so easting is exactly fe (400000
			// with the default parameters) and northing is M_rho + fn. At lat0 as well, M_rho is
			// 0, so northing is just fn.
			northing = north_1 + north_2 * diff_lon2 + north_3 * diff_lon4 + north_4 * diff_lon6;
			easting = tm_params.fe + east_12 * diff_lon + east_3 * diff_lon3 + east_45 * diff_lon5;
        }
	}
}
