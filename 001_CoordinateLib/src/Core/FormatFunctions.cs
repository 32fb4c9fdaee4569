/*
 * Integer-to-text helpers that append the digits of a number to an existing prefix string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CoordinateLib.Core
{
    public class FormatFunctions
    {
        public static string Itoa(long value, String str, int @base)
        {
            return ItoaFormat(value, str, @base, 0);
        }

        /// <summary>
        /// Digits are appended least-significant first, then zero-padded until the count reaches
        /// minlen; a minus sign counts toward that length. Next a '-' is added, and only the
        /// appended tail is reversed, which leaves the prefix intact. Example: (7, "N.", 10, 4)
        /// appends "7000" and returns "N.0007", while (-5, "", 10, 3) builds "50-" and returns
        /// "-05". A base outside 2–35 returns just "0" without the prefix.
        /// </summary>
        public static string ItoaFormat(long value, String str, int @base, int minlen)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var outstr = str;
            long tmp;
            long count = 0;

            if (@base < 2 || @base > 35)
            {
                outstr += "\0";
                return "0";
            }

            if ((tmp = value) < 0)
                value = -value;

            do
            {
                outstr += digits[(int)(value % @base)];
                value /= @base;
                count++;
            }
            while (value > 0);

            if (tmp < 0)
                count++;

            while (count < minlen)
            {
                count++;
                outstr += "0";
            }
            if (tmp < 0)
                outstr += "-";

            var stringAsChars = outstr.ToCharArray();
            Array.Reverse(stringAsChars, str.Length, stringAsChars.Length - str.Length);
            return new string(stringAsChars);
        }
    }
}
