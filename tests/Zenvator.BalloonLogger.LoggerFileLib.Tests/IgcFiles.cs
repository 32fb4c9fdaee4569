using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenvator.BalloonLogger.LoggerFileLib.Tests
{
    /// <summary>
    /// Writes small made-up IGC files: 1 s points with a VAR extension, a mark (XX0) and a
    /// declaration (XX1). A flight is ground, climb, cruise, descent, ground; on the ground the
    /// pressure altitude wobbles by 2 m.
    /// </summary>
    public static class IgcFiles
    {
        public static string Dir
        {
            get
            {
                string d = Path.Combine(Path.GetTempPath(), "lfl-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                Directory.CreateDirectory(d);
                return d;
            }
        }

        /// <param name="aRecord">first line, e.g. "AXXXABC" or "AXFYS01"</param>
        /// <param name="cruise">seconds of level flight</param>
        /// <param name="signature">null for none, else the G lines' hex</param>
        public static string Write(string name, string aRecord = "AXXXABC", int cruise = 200, string signature = null)
        {
            var sb = new StringBuilder();
            sb.Append(aRecord + "\r\n");
            sb.Append("HFDTE070524\r\nHFPID042\r\nHFATS1013\r\nHFINT1\r\nHFRFW2.1\r\nHFIER25\r\n");
            sb.Append("I013638VAR\r\n");
            var steps = new List<Tuple<int, double, int>>(); // seconds, vario m/s, north per s (1/1000 min)
            steps.Add(Tuple.Create(40, 0.0, 0));
            steps.Add(Tuple.Create(60, 2.0, 3));
            steps.Add(Tuple.Create(cruise, 0.0, 3));
            steps.Add(Tuple.Create(60, -2.0, 3));
            steps.Add(Tuple.Create(70, 0.0, 0));
            DateTime t = new DateTime(2024, 5, 7, 9, 0, 0);
            int north = 47 * 60000 + 12000; // latitude in 1/1000 minute
            double alt = 100;
            int n = 0;
            foreach (var s in steps)
            {
                for (int i = 0; i < s.Item1; i++, n++)
                {
                    alt += s.Item2;
                    double press = (s.Item2 == 0 && alt < 101) ? 100 + (n % 3) : alt;
                    string body = Lat(north) + "00830000EA" + ((int)press).ToString("00000") + ((int)press + 50).ToString("00000");
                    string var = ((int)(s.Item2 * 10)).ToString("+00;-00");
                    sb.Append("B" + t.ToString("HHmmss") + body + var + "\r\n");
                    if (n == 150) sb.Append("E" + t.ToString("HHmmss") + "XX001" + body + var + "\r\n");
                    if (n == 160) sb.Append("E" + t.ToString("HHmmss") + "XX101" + "1234/5678,1000ft\r\n");
                    t = t.AddSeconds(1);
                    north += s.Item3;
                }
            }
            sb.Append("LXXXmade up for tests\r\n");
            if (signature != null)
            {
                for (int i = 0; i < signature.Length; i += 64)
                    sb.Append("G" + signature.Substring(i, Math.Min(64, signature.Length - i)) + "\r\n");
            }
            // A folder per file, as test classes run in parallel.
            string dir = Path.Combine(Dir, System.Threading.Interlocked.Increment(ref count).ToString());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, sb.ToString(), Encoding.GetEncoding("iso-8859-1"));
            return path;
        }

        static int count;

        static string Lat(int thousandths)
        {
            int deg = thousandths / 60000;
            int rest = thousandths % 60000;
            return deg.ToString("00") + (rest / 1000).ToString("00") + (rest % 1000).ToString("000") + "N";
        }
    }
}
