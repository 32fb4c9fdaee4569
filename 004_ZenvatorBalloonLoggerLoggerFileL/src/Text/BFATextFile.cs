/*
 * Writes a track to a comma-separated text file for BFA: a datum header line, then one "TP" line
 * per point. Save accepts only the UTM grid system. For each point it averages the altitude over a
 * window of neighbouring points, rounds it to two decimals, and writes the zone, coordinates, UTC
 * date and time. Invalid points get a fixed zone and coordinate with altitude 0. A counter written
 * on every line grows with each invalid point, and a flag marks the first valid point after the
 * start or after a gap.
 */
using System;
using CoordinateLib;
using System.IO;
using System.Globalization;
using Zenvator.BalloonLogger.LoggerFileLib;

namespace Zenvator.BalloonLogger.LoggerFileLib.Text
{
    /// <summary>
    /// Export for BFA without DLL integration in Logger Programm
    /// </summary>
    public class BFATextFile
    {
        private Track track;
        /// <summary>
        /// Width of the altitude averaging window; Save resets it to 1 before each export.
        /// </summary>
        int filterElements=1;
        
        /// <summary>
        /// Erzeugt ein neue Export Instanz
        /// </summary>
        /// <param name="track"></param>
        public BFATextFile(Track track)
        {
            this.track = track;
        }

        /// <summary>
        /// Zugehöriger Track
        /// </summary>
        public Track Track
        {
            get { return track; }
        }

        /// <summary>
        /// Save File to specific file
        /// </summary>
        /// <param name="filename"></param>
        public void Save(string filename)
        {
            // Every altitude below is computed with this mode, so the exported values are in
            // meters, using the altitude source from the track's settings.
            AltitudeMode mode = new AltitudeMode("", AltitudeMode.AltitudeUnit.Meter, track.AnalyzeSettings.AltitudeMode.Source);

            //prüfe ob UTM Koordinatensystem.
            if (track.AnalyzeSettings.CoordSystem.GridSys != CoordinateLib.Enums.GridSys.UTM)
            {
                throw new Exception("This Export only works with UTM grid system!");
            }

            //der FilterBereich, der zur Mittelung des Luftdrucks bzw. Höhe verwendet wird.
            filterElements = 1;

            // The width must be odd so the window can be centred on the point.
            if ((filterElements % 2) != 1)
            {
                throw new Exception("Filter elements must be odd");
            }
            // Half-width of the window, e.g. 5 elements gives 2, so points i-2 to i+2 are
            // averaged; with 1 element it is 0, and each point uses only its own altitude.
            int gleit = (filterElements - 1) / 2;

            bool firstWritten = false;
            int invalidCounter = 1;

            using (StreamWriter sw = new StreamWriter(filename))
            {
                sw.Write("Datum,");
                string datum = track.AnalyzeSettings.CoordSystem.DatumName;
                if (datum == "WGS84") datum = "WGS 84"; //korrektur nötig, damit in BFA eingelesen werden kann.
                sw.WriteLine(datum);

                for (int i = 0; i < track.Points.Count; i++)
                {
                    Position pos = track.Points[i];
                    double elements = 0;
                    double alti = 0;
                    // At the ends of the track the window is clipped, and elements counts only
                    // in-range points, e.g. a width of 3 at i=0 averages points 0 and 1 and
                    // divides by 2.
                    for (int j = i - gleit; j <= i + gleit; j++)
                    {
                        if ((j >= 0) && (j < track.Points.Count))
                        {
                            elements++;
                            alti += track.Points[j].GetAltitude(
                                mode,
                                track.AnalyzeSettings.QNH,
                                track.GetInstrumentError(),
                                track.LoggerType);
                        }
                    }
                    // The divisor is never zero, because j=i is always in range.
                    alti /= elements;

                    if (pos.Valid)
                    {
                        sw.Write("TP,");
                        sw.Write("UTM,");
                        string zone = "";
                        // The zone is the text before the first space of Coord1; without a space
                        // the export aborts.
                        int spaceIndex = pos.Coord1.IndexOf(' ');
                        if (spaceIndex < 0)
                        {
                            throw new Exception("Cannot parse coordinate");
                        }
                        zone = pos.Coord1.Substring(0, spaceIndex);
                        // Only the last six characters of Coord1 are written as the first
                        // coordinate.
                        string x = pos.Coord1.Substring(pos.Coord1.Length - 6);
                        string y = pos.Coord2;
                        sw.Write("{0},{1},{2},", zone, x, y);
                        sw.Write(pos.UTCTime.ToString("MM'/'dd'/'yyyy"));
                        sw.Write(",");
                        sw.Write(pos.UTCTime.ToString("HH':'mm':'ss'.'fff"));
                        // Flag 1 on the first valid point after the start or after an invalid
                        // point, 0 on the following ones.
                        if (firstWritten)
                        {
                            sw.Write(",0,");
                        }
                        else
                        {
                            sw.Write(",1,");
                        }
                        alti = Math.Round(alti, 2);
                        // The invariant culture keeps a dot as the decimal separator, so a comma
                        // from the culture cannot split the value into two columns.
                        sw.Write(alti.ToString(NumberFormatInfo.InvariantInfo));
                        sw.Write(",");
                        // Starts at 1 and rises after each invalid point, so valid points after
                        // the second invalid point carry 3.
                        sw.Write(invalidCounter.ToString());
                        sw.WriteLine(",,,,");

                        firstWritten = true;
                    }
                    else
                    {
                        sw.Write("TP,");
                        sw.Write("UTM,");
                        sw.Write("31N,166021,0,");
                        sw.Write(pos.UTCTime.ToString("MM'/'dd'/'yyyy"));
                        sw.Write(",");
                        sw.Write(pos.UTCTime.ToString("HH':'mm':'ss'.'fff"));
                        sw.Write(",1,");
                        sw.Write("0,");
                        sw.Write(invalidCounter.ToString());
                        sw.WriteLine(",,,,");
                        invalidCounter++;
                        // Reset so the next valid point is flagged 1 again.
                        firstWritten = false;
                    }

                }
            }

        }
    }
}
