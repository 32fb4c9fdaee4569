using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using CoordinateLib;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
    /// <summary>
    /// Class representing an OziExplorer waypoint file.
    /// </summary>
    public class WptFile
    {
        /// <summary>
        /// Kept in file order, so Save numbers the waypoints from 1 in the order they were added or
        /// loaded.
        /// </summary>
        private List<Waypoint> waypoints;

        /// <summary>
        /// Create a new file.
        /// </summary>
        public WptFile()
        {
            waypoints = new List<Waypoint>();
        }

        /// <summary>
        /// Add a new waypoint.
        /// </summary>
        public void AddWaypoint(Waypoint wp)
        {
            waypoints.Add(wp);
        }

        /// <summary>
        /// Save to a waypoint file.
        /// </summary>
        /// <param name="filename">The destination file.</param>
        public void Save(string filename)
        {
            using (StreamWriter fw = new StreamWriter(filename, false))
            {
                // These four header lines are what Load checks and skips, so their order and text
                // must stay in step with Load.
                fw.WriteLine("OziExplorer Waypoint File Version 1.1");
                fw.WriteLine("WGS 84");
                fw.WriteLine("Reserved 2");
                fw.WriteLine("GPS Symbol set - not used yet");

                int i = 1;
                foreach (Waypoint wp in waypoints)
                {
                    // The running index is passed to each waypoint, so the first waypoint written
                    // gets 1, the second 2, and so on.
                    wp.AddToFile(fw,i++);
                }
                fw.Close();
            }
        }

        /// <summary>
        /// Load a file.
        /// </summary>
        /// <param name="filename">The path for the file.</param>
        /// <param name="settings">The user settings.</param>
        public void Load(string filename,AnalyzeSettings settings)
        {
            Converter conv = new Converter(settings.CoordSystem);

            using (StreamReader fr = new StreamReader(filename))
            {
                // Read file header
                string line = fr.ReadLine();
                // An empty file makes ReadLine return null, so Contains throws here instead of the
                // header exception.
                if(!line.Contains("OziExplorer Waypoint File Version 1.1"))
                {
                    throw new Exception("Unknown waypoint header: " + line);
                }
                line = fr.ReadLine();
                if (!line.Contains("WGS 84"))
                {
                    throw new Exception("Can only accept WGS 84 map data, read: " + line);
                }
                // The third and fourth header lines are read and discarded without any check.
                line = fr.ReadLine();
                line = fr.ReadLine();

                // Read waypoints
                while (!fr.EndOfStream)
                {
                    line = fr.ReadLine();
                    // Each line after the header becomes one waypoint; the parsing rules for a
                    // line live in Waypoint.
                    Waypoint wp = new Waypoint(line);
                    // Coordinates are converted to the user's coordinate system as they are
                    // loaded.
                    wp.Convert(conv);
                    waypoints.Add(wp);
                }
            }
        } // Load

        public List<Waypoint> Waypoints
        {
            get
            {
                return waypoints;
            }
        }
    } // WptFile
}
