/*
 * Formats latitude and longitude as a hemisphere letter, degrees, and decimal minutes with four
 * decimal places, for example "N 47°30.0000". getFormatedCoordinate builds each string piece by
 * piece, taking the letter from getHemisphereLetter and the digits from FormatFunctions. Only text
 * output is supported; the numeric path throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CoordinateLib.Core;

namespace CoordinateLib.Converters {
    public class DMConverter : IConverter {
        public struct DmCoordinates {
            public string EastWestCoordinate;
            public string NorthSouthCoordinate;
        }

        CoordinatesData IConverter.Convert(double latitude, double longitude, double altitude, bool is_valid)
        {
            // An invalid fix prints zero, which getHemisphereLetter labels 'W' and 'S', giving "W
            // 0°00.0000" and "S  0°00.0000".
            if (!is_valid)
            {
                return new CoordinatesData
                {
                    Zone = "",
                    Line1 = getFormatedCoordinate(0, "EW"),
                    Line2 = getFormatedCoordinate(0, "NS")
                };
            }

            var dm = Convert(latitude, longitude, altitude);
            return new CoordinatesData
            {
                Zone = "",
                Line1 = dm.EastWestCoordinate ?? "",
                Line2 = dm.NorthSouthCoordinate ?? ""
            };
        }

        /// <summary>
        /// EastWestCoordinate, which becomes Line1, carries the longitude, and
        /// NorthSouthCoordinate, which becomes Line2, carries the latitude. This is the reverse of
        /// the argument order.
        /// </summary>
        public DmCoordinates Convert(double latitude, double longitude, double altitude = 0)
        {
            return new DmCoordinates
            {
                EastWestCoordinate = getFormatedCoordinate(longitude, "EW"),
                NorthSouthCoordinate = getFormatedCoordinate(latitude, "NS")
            };
        }

        public CoordinatesNumericData ConvertNumeric(double latitude, double longitude, double altitude = 0)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Changes pos to its magnitude. Only a strictly positive value gets the first letter, so 0
        /// takes the second. A value whose whole part exceeds 99999999 is first reset to 0.
        /// </summary>
        private char getHemisphereLetter(ref double pos, string signs)
        {
            if ((long)pos > 99999999L) {
                pos = 0;
            }
            if (pos > 0) {
                return signs[0];
            }
            pos = pos * -1;
            return signs[1];
        }

        private string getFormatedCoordinate(double pos, string signs)
        {
            double temp;
            string str = "";
            var sign = getHemisphereLetter(ref pos, signs);
            str += sign;
            temp = pos;
            // Pads the degrees to three characters, so longitudes up to 179 and latitudes up to 90
            // line up.
            if (temp < 100d)
            {
                str += " ";
            }
            if (temp < 10d)
            {
                str += " ";
            }
            str = FormatFunctions.Itoa((long)Math.Truncate(temp), str, 10);
            str += "°";
            temp -= Math.Truncate(temp);

            temp *= 60.0;
            if (temp < 10.0)
            {
                str += "0";
            }
            str = FormatFunctions.Itoa((long)Math.Truncate(temp), str, 10);
            str += ".";

            temp -= Math.Truncate(temp);

            // The fraction of a minute is rounded to four digits. A result of 10000 is clamped to
            // 9999, not carried into the minutes, and ItoaFormat zero-pads it to width 4.
            temp = Math.Round(temp * 10000.0);
            if (temp >= 10000.0)
            {
                temp = 9999.0;
            }
            return FormatFunctions.ItoaFormat((long)Math.Truncate(temp), str, 10, 4);
        }
    }
}
