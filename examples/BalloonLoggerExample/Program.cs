using System;
using System.Globalization;
using System.IO;
using CoordinateLib;
using CoordinateLib.CoordSystems;
using CoordinateLib.Enums;
using Zenvator.BalloonLogger.SignatureLib;

namespace BalloonLoggerExample
{
    /// <summary>
    /// Example of the balloon logger libraries: prints a WGS84 position in every system of
    /// CoordSystems.xml and the signature state of an IGC file.
    /// Usage: BalloonLoggerExample.exe LATITUDE LONGITUDE IGC_FILE
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: BalloonLoggerExample.exe LATITUDE LONGITUDE IGC_FILE");
                return 2;
            }
            double lat = double.Parse(args[0], CultureInfo.InvariantCulture);
            double lon = double.Parse(args[1], CultureInfo.InvariantCulture);

            var xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoordSystems.xml");
            foreach (CoordSystem system in new CoordSystemsParser().Parse(xml))
            {
                var converter = new Converter(system);
                var text = converter.Convert(lat, lon);
                Console.Write("{0}: {1}={2} {3}={4}", system.Name, system.Line1Header, text.ZoneLine1, system.Line2Header, text.Line2);
                if (system.GridSys != GridSys.LATLONG)
                {
                    var num = converter.ConvertNumeric(lat, lon);
                    Console.Write(string.Format(CultureInfo.InvariantCulture, " (E {0:F1}, N {1:F1})", num.Easting, num.Northing));
                }
                Console.WriteLine();
            }

            try
            {
                Console.WriteLine("Signature of {0}: {1}", args[2], new Verifier().VerifyEx(args[2]));
            }
            catch (VerifierException e)
            {
                Console.WriteLine("Signature of {0}: unreadable ({1})", args[2], e.Message);
            }
            return 0;
        }
    }
}
