/*
 * Command-line example that takes a WGS84 latitude, a longitude and an IGC file path. Main
 * converts the position into every system listed in CoordSystems.xml beside the executable, checks
 * the file's signature and then hands the file to PrintTrack. PrintTrack loads the track with
 * flight detection, prints its details and writes four derived files beside the IGC file. Too few
 * arguments give exit code 2; other bad input ends in an unhandled exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CoordinateLib;
using CoordinateLib.CoordSystems;
using CoordinateLib.Enums;
using Zenvator.BalloonLogger.SignatureLib;
using Zenvator.BalloonLogger.LoggerFileLib;
using Zenvator.BalloonLogger.LoggerFileLib.Excel;
using Zenvator.BalloonLogger.LoggerFileLib.GPX;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;

namespace BalloonLoggerExample
{
    /// <summary>
    /// Example of the balloon logger libraries: prints a WGS84 position in every system of
    /// CoordSystems.xml and the signature state of an IGC file; then reads the IGC file as a track,
    /// prints its pilot, logger, messages and detected takeoff and landing, and writes the .gpx,
    /// .plt, .wpt and .xlsx files beside it.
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
            // The invariant culture makes a dot the decimal separator whatever the machine's
            // locale, so "46.944" always parses.
            double lat = double.Parse(args[0], CultureInfo.InvariantCulture);
            double lon = double.Parse(args[1], CultureInfo.InvariantCulture);

            var xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoordSystems.xml");
            foreach (CoordSystem system in new CoordSystemsParser().Parse(xml))
            {
                var converter = new Converter(system);
                var text = converter.Convert(lat, lon);
                Console.Write("{0}: {1}={2} {3}={4}", system.Name, system.Line1Header, text.ZoneLine1, system.Line2Header, text.Line2);
                // Lat/long systems have no grid, so only grid systems also print a numeric easting
                // and northing.
                if (system.GridSys != GridSys.LATLONG)
                {
                    var num = converter.ConvertNumeric(lat, lon);
                    Console.Write(string.Format(CultureInfo.InvariantCulture, " (E {0:F1}, N {1:F1})", num.Easting, num.Northing));
                }
                Console.WriteLine();
            }

            // A signature that cannot be read does not stop the run; only VerifierException is
            // caught, and PrintTrack still runs.
            try
            {
                Console.WriteLine("Signature of {0}: {1}", args[2], new Verifier().VerifyEx(args[2]));
            }
            catch (VerifierException e)
            {
                Console.WriteLine("Signature of {0}: unreadable ({1})", args[2], e.Message);
            }
            PrintTrack(args[2]);
            return 0;
        }

        private static void PrintTrack(string igcFile)
        {
            var settings = new AnalyzeSettings();
            // The track is analysed in UTM WGS84 whatever systems Main printed, with a new
            // FlightDetectConfig.
            settings.CoordSystem = CoordSystem.CreateUtmWGS84();
            settings.FlightDetectConfig = new FlightDetectConfig();
            settings.DetectFlightEvents = true;
            var track = new IgcTrack(igcFile, settings, true);
            Console.WriteLine("Pilot {0}, logger {1} ({2}), signature {3}, {4} points",
                track.PilotID, track.LoggerID, track.LoggerType, track.SignatureState, track.Points.Count);
            foreach (AnalyzeMessageItem message in track.GetMessages())
            {
                Console.WriteLine("  {0}: {1}", message.MessageType, message);
            }
            // FlightEvents may be null, and null is treated as no events.
            foreach (FlightDetector.FlightEvent ev in track.FlightEvents ?? new List<FlightDetector.FlightEvent>())
            {
                Console.WriteLine("  {0} {1:u} {2} {3} {4:F0} m {5}", ev.EventCodeString, ev.Position.UTCTime, ev.Coord1, ev.Coord2, ev.Altitude, ev.Remark);
            }

            // The outputs go beside the IGC file, with its name and a new extension, so flight.igc
            // gives flight.gpx; GetFullPath turns a relative path into an absolute one before the
            // folder is taken.
            string stem = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(igcFile)), Path.GetFileNameWithoutExtension(igcFile));
            new GpxFile(track).Save(stem + ".gpx");
            new TrackPltFileCreator(track).CreateAndSave(stem + ".plt");
            new EventMarkWptFileCreator(track).CreateAndSave(stem + ".wpt");
            // The Excel list is built with the same settings as the track.
            var excel = new ExcelListFile(settings);
            excel.AddTrack(track);
            excel.Save(stem + ".xlsx");
            Console.WriteLine("Wrote {0}.gpx, .plt, .wpt and .xlsx", stem);
        }
    }
}
