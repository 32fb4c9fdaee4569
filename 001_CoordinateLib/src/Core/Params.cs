/*
 * Parameter holders for the geodetic code: datum-transformation parameters, ellipsoid constants,
 * and transverse Mercator projection constants with their derived series coefficients.
 * CoordDattransParams feeds CoordDatumParams, which in turn feeds CoordTmParams, so a coordinate
 * system is described by building them in that order. The integer constants tag which datum shift
 * a CoordDattransParams holds, and the converters branch on them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CoordinateLib.Core
{
    public class Params
    {
        public static readonly int COORD_DATTRANS_NONE = 0;
        public static readonly int COORD_DATTRANS_MA = 1;
        public static readonly int COORD_DATTRANS_HELMERT = 2;

		/// <summary>
		/// Every input is stored with its sign flipped, and ToString flips it back, so the printed
		/// text shows the numbers as given. The parameterless constructor leaves formula at
		/// COORD_DATTRANS_NONE and every value at 0.
		/// </summary>
		public class CoordDattransParams
        {
            public readonly int formula;
            public readonly double dX, dY, dZ, d_a, d_f;
            public readonly double rx, ry, rz, s1, precision;

			public CoordDattransParams()
			{ }

            public CoordDattransParams(double dXp, double dYp, double dZp, double d_ap, double d_fp)
            {
                formula = COORD_DATTRANS_MA;
                dX = dXp * -1;
                dY = dYp * -1;
                dZ = dZp * -1;
                d_a = d_ap * -1;
                d_f = d_fp * -1;
            }

            // Helmert datum transformation
            public CoordDattransParams(double dXp, double dYp, double dZp, double d_ap, double d_fp, double rxp, double ryp, double rzp, double s1p)
            {
                // Rotations arrive in arc-seconds and are stored as radians. Scale arrives in
                // parts per million and is stored as a factor; for example, s1p 20 gives 1 −
                // 0.00002 = 0.99998.
                formula = COORD_DATTRANS_HELMERT;
                dX = dXp * -1;
                dY = dYp * -1;
                dZ = dZp * -1;
                d_a = d_ap * -1;
                d_f = d_fp * -1;
                rx = -1 * rxp / 3600 * Math.PI / 180;
                ry = -1 * ryp / 3600 * Math.PI / 180;
                rz = -1 * rzp / 3600 * Math.PI / 180;
                s1 = -1 * s1p / 1000000 + 1;
                // Must stay after the d_a and d_f assignments, because the CoordDatumParams
                // constructor reads them from this object.
                precision = 4.0 / new CoordDatumParams(this).a;
            }

            public override string ToString()
            {
				if (this.formula == COORD_DATTRANS_MA)
				{
					// "F" in the invariant culture prints two decimal places.
					return string.Format(CultureInfo.InvariantCulture, "{0:F},{1:F},{2:F},{3:F},{4:F}",
								-1 * dX,
								-1 * dY,
								-1 * dZ,
								-1 * d_a,
								-1 * d_f);
				}
				else if (this.formula == COORD_DATTRANS_HELMERT)
				{
					return string.Format(CultureInfo.InvariantCulture, "{0:F3},{1:F3},{2:F3},{3:F4},{4:F20},{5:F4},{6:F4},{7:F4},{8:F4}",
								-1 * dX, -1 * dY, -1 * dZ, -1 * d_a, -1 * d_f, rx * -1 * 3600 / Math.PI * 180, ry * -1 * 3600 / Math.PI * 180, rz * -1 * 3600 / Math.PI * 180, (s1 - 1) * -1 * 1000000);
				}
				else
				{
					return "";
				}
            }
        }

        public class CoordDatumParams
        {
            public readonly int iswgs84;
            public readonly double a;
            public readonly double b;
            public readonly double f;
            public readonly double e2;
            public readonly double e2_i;

            /// <summary>
            /// Starts from the WGS84 semi-major axis and flattening. With transformation
            /// parameters, subtracting the stored negated d_a gives a = 6378137 − d_ap, so a d_ap
            /// of 573.604 gives 6377563.396. f likewise becomes the WGS84 value minus d_fp.
            /// </summary>
            public CoordDatumParams(CoordDattransParams datatransParams = null)
            {
                // WGS84 ellipsoid
                a = 6378137.0;
                f = 0.0033528107031880;
                iswgs84 = 1;
                if (datatransParams != null)
                {
                    iswgs84 = 0;
                    a -= -1 * datatransParams.d_a;
                    f -= -1 * datatransParams.d_f;
                }
                // b is the semi-minor axis, e2 the first eccentricity squared, and e2_i the
                // second, e2 / (1 − e2).
                b = a * (1 - f);
                e2 = 2 * f - f * f;
                e2_i = e2 / (1 - e2);
            }
        }

        public class CoordUtmParams
        {
            private int fixedutmzone;
            public double Mh1;
            public double Mh2;
            public double Mh3;
            public double Mh4;

            /// <summary>
            /// Coefficients of the meridian-arc series in powers of e2, computed from the given
            /// ellipsoid.
            /// </summary>
            public CoordUtmParams(Params.CoordDatumParams d)
            {
                fixedutmzone = 0;
                Mh1 = 1 - (d.e2 / 4.0) - ((3.0 * ((d.e2) * (d.e2))) / 64.0) - ((5.0 * ((d.e2) * (d.e2) * (d.e2))) / 256.0);
                Mh2 = ((3.0 * d.e2) / 8.0) + ((3.0 * ((d.e2) * (d.e2))) / 32.0) + ((45.0 * ((d.e2) * (d.e2) * (d.e2))) / 1024.0);
                Mh3 = ((15.0 * (d.e2 * d.e2)) / 256.0) + ((45.0 * d.e2 * d.e2 * d.e2) / 1024.0);
                Mh4 = (35.0 * d.e2 * d.e2 * d.e2) / 3072.0;
            }
        }

        public class CoordTmPartialParams
        {
            /// <summary>
            /// The defaults are the British National Grid projection: scale 0.9996012717 on the
            /// central meridian 2° W, origin latitude 49° N, false easting 400000 and false
            /// northing −100000.
            /// </summary>
            public readonly double k0 = 0.9996012717;
            public readonly double fe = 400000.0;
            public readonly double fn = -100000.0;
            public readonly double long0 = -2.0;
            public readonly double lat0 = 49.0;

			public CoordTmPartialParams()
			{ }

			public CoordTmPartialParams(CoordTmPartialParams coordTmPartialParams)
			{
				// A null source keeps the defaults above. This is how CoordTmParams falls back to
				// them when a system has no grid parameters.
				if (coordTmPartialParams == null)
				{
					return;
				}
				k0 = coordTmPartialParams.k0;
				long0 = coordTmPartialParams.long0;
				lat0 = coordTmPartialParams.lat0;
				fe = coordTmPartialParams.fe;
				fn = coordTmPartialParams.fn;
			}
			
			/// <summary>
			/// The argument order matches the comma-separated order that CoordSystemsParser reads
			/// and ToString writes.
			/// </summary>
			public CoordTmPartialParams(double k0, double long0, double lat0, double fe, double fn)
            {
                this.k0 = k0;
                this.long0 = long0;
                this.lat0 = lat0;
                this.fe = fe;
                this.fn = fn;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:F},{1:F},{2:F},{3:F},{4:F}",
                    k0,
                    long0,
                    lat0,
                    fe,
                    fn);
            }
        }

		public class CoordTmParams : CoordTmPartialParams
        {
            public readonly double n;
            public readonly double n2;
            public readonly double n3;
            public readonly double Ma_c;
            public readonly double Mb_c;
            public readonly double Mc_c;
            public readonly double Md_c;
            public readonly double long0_rad;
            public readonly double lat0_rad;

			public CoordTmParams()
			{ }

			/// <summary>
			/// The base constructor runs first, so long0 and lat0 already hold the copied or
			/// default values when they are converted to radians here. n is (a − b)/(a + b) of the
			/// target ellipsoid. Ma_c to Md_c are the meridian-arc series coefficients used by
			/// coord_transverse_mercator_convert (1.25 = 5/4, 2.625 = 21/8, 1.875 = 15/8, 1.4583… =
			/// 35/24).
			/// </summary>
			public CoordTmParams(CoordTmPartialParams coordTmPartialParams, Params.CoordDatumParams d) : base(coordTmPartialParams)
            {
                 n = (d.a - d.b) / (d.a + d.b);
                 n2 = n * n;
                 n3 = n2 * n;
                 Ma_c = 1 + n + (1.25 * n2) + (1.25 * n3);
                 Mb_c = (3 * n) + (3 * n2) + (2.625 * n3);
                 Mc_c = (1.875 * n2) + (1.875 * n3);
                 Md_c = (1.4583333333333333 * n3);
                 long0_rad = long0 / 180.0 * Math.PI;
                 lat0_rad = lat0 / 180.0 * Math.PI; 
            }
        }
	}
}
