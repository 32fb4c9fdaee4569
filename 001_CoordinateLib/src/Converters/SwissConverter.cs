/*
 * Projects latitude and longitude in degrees onto the Swiss grid using fixed polynomial series in
 * arc-seconds, offset from Bern, and tags each projected result with the sign "SUI". The public
 * Convert does all the arithmetic. The explicit IConverter.Convert turns its easting and northing
 * into two text lines. ConvertNumeric copies the same values into numeric data unchanged.
 */
using System;
using CoordinateLib.Core;
using static CoordinateLib.Core.Params;
using CoordinateLib.CoordSystems;
using CoordinateLib.Enums;

namespace CoordinateLib.Converters
{
    public class SwissConverter : IConverter
    {
        public struct SwissCoordinates
        {
            public string Sign { get; set; }
            public long Easting;
            public long Northing;
        }


        /// <summary>
        /// When is_valid is false, no projection runs: the zone is empty and both lines are fixed
        /// zero strings.
        /// </summary>
        CoordinatesData IConverter.Convert(double latitude, double longitude, double altitude, bool is_valid)
        {
            if(!is_valid)
            {
                return new CoordinatesData()
                {
                    Zone = "",
                    Line1 = "000000",
                    Line2 = "000000"
                };
            }
            var converted_swiss = Convert(latitude, longitude, altitude);

            string easting_string = "";
            // Base 10 and width 6 are passed with the value, matching the six-character zero
            // strings used for invalid input.
            easting_string = FormatFunctions.ItoaFormat(converted_swiss.Easting, easting_string, 10, 6);

            string northing_string = "";
            northing_string = FormatFunctions.ItoaFormat(converted_swiss.Northing, northing_string, 10, 6);
          
            // Line1 takes the Easting field and Line2 takes the Northing field.
            return new CoordinatesData() 
            {
                Zone = converted_swiss.Sign,
                Line1 = easting_string,
                Line2 = northing_string
            };
        }

        /// <summary>
        /// Same projection as Convert, with no string formatting, so the sign stays "SUI".
        /// </summary>
        public CoordinatesNumericData ConvertNumeric(double latitude, double longitude, double altitude = 0.00)
        {
            var converted_swiss = Convert(latitude, longitude, altitude);
            return new CoordinatesNumericData()
            {
                Sign = converted_swiss.Sign,
                Easting = converted_swiss.Easting,
                Northing = converted_swiss.Northing
            };
        }

        public SwissCoordinates Convert(double latitude, double longitude, double altitude = 0.00)
        {
            // Degrees times 3600 gives arc-seconds, which are the units the Bern offsets below are
            // expressed in.
            var lat = latitude * 3600.0;
            var lon = longitude * 3600.0;

            // Auxiliary values (% Bern)
            var La = (lat - 169028.66) / 10000;
            // Subtracting the Bern reference and dividing by 10000 keeps the auxiliary values
            // tiny. For example, longitude 7.4375 gives 26775 seconds, so Lo = -0.00075.
            var Lo = (lon - 26782.5) / 10000;
            var La2 = La * La;
            var La3 = La2 * La;
            var Lo2 = Lo * Lo;
            var Lo3 = Lo2 * Lo;

            // Continuing that example with La near 0, east is about 600072.37 - 158.59 =
            // 599913.78.
            var east = 600072.37 + 211455.93 * Lo - 10938.51 * Lo * La - 0.36 * Lo * La2 - 44.54 * Lo3;
            // Casting to long truncates toward zero rather than rounding, as the easting cast at
            // the return also does, so 599913.78 becomes 599913.
            var north = (long)(200147.07 + 308807.95 * La + 3745.25 * Lo2 + 76.63 * La2 -194.56 * Lo2 * La + 119.79 * La3);

            // The Easting field gets the value from the 600072-based series, and the Northing
            // field gets the value from the 200147-based series.
            return new SwissCoordinates()
            {
                Sign = "SUI",
                Easting = (long)east,
                Northing = north
            };
        }

       
       
        private char getHemisphereLetter(ref long pos, string signs)
        {
            if (pos > 99999999) { pos = 0; }
            if (pos > 0) { return signs[0]; }
            pos = pos * -1;
            return signs[1];
        }
    }
}
