/*
 * Writes one track as a GPX 1.1 XML document. The document holds metadata naming the source file,
 * logger and pilot, one waypoint per mark, and one track whose points are split into a new segment
 * wherever the validity flag changes. Altitudes are computed in meters from the configured
 * altitude source, corrected with QNH and the track's instrument error, and rounded to whole
 * numbers.
 */
using System;
using System.IO;

using CoordinateLib;

using System.Reflection;

using System.Xml;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.GPX
{
    /// <summary>
    /// GPX file.
    /// </summary>
    public class GpxFile
    {
        /// <summary>
        /// The track is supplied once at construction and read on every Save. It also provides the
        /// AnalyzeSettings used for QNH and the altitude source.
        /// </summary>
        private Track track;

        /// <summary>
        /// Create a new object.
        /// </summary>
        public GpxFile(Track track)
        {
            this.track = track;
        }

        /// <summary>
        /// The track contents.
        /// </summary>
        public Track Track
        {
            get
            {
                return track;
            }
        }

        /// <summary>
        /// Store as GPX file.
        /// </summary>
        public void Save(string filename)
        {
            // This altitude mode keeps the user's altitude source but forces meters, because GPX
            // elevations are given in meters whatever unit the settings show.
            AltitudeMode gpsAlt = new AltitudeMode("", AltitudeMode.AltitudeUnit.Meter,track.AnalyzeSettings.AltitudeMode.Source);
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(filename, writerSettings))
            {
                writer.WriteStartElement("gpx", "http://www.topografix.com/GPX/1/1");
                // GetEntryAssembly is null when the code is hosted from unmanaged code (a test
                // host, for one); this library then names itself.
                writer.WriteAttributeString("creator", (Assembly.GetEntryAssembly() ?? typeof(GpxFile).Assembly).GetName().Name);
                writer.WriteAttributeString("version", "1.1");
                // The schemaLocation attribute pairs the GPX namespace with its XSD, so validators
                // can find the schema.
                writer.WriteAttributeString("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.topografix.com/GPX/1/1 http://www.topografix.com/GPX/1/1/gpx.xsd");

                // Meta data
                writer.WriteStartElement("metadata");
                writer.WriteElementString("name", Path.GetFileNameWithoutExtension(track.Filename));
                writer.WriteElementString("desc", "Logger: " + track.LoggerID + " Pilot: " + track.PilotID);
                writer.WriteEndElement();

                // Waypoints
                foreach (EventMark mark in track.Marks)
                {
                    writer.WriteStartElement("wpt");
                    // Coordinates use the invariant culture so the decimal separator is always a
                    // dot, as the XML format expects.
                    writer.WriteAttributeString("lat", mark.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("lon", mark.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                    // The elevation is rounded to whole meters, so 123.6 is written as 124.
                    double alt = Math.Round(mark.Position.GetAltitude(gpsAlt, track.AnalyzeSettings.QNH, track.GetInstrumentError(), track.LoggerType));
                    writer.WriteElementString("ele", alt.ToString());
                    // GPX fix values: valid positions are marked as a 3D fix and invalid ones as
                    // "none".
                    writer.WriteElementString("fix", mark.Position.Valid ? "3d" : "none");
                    writer.WriteElementString("name", "Mark " + mark.MarkerNo);
                    writer.WriteElementString("desc", "Dropped " + mark.LocalTime.ToString("G"));
                    // The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss form. The appended Z
                    // marks the time as UTC, as GPX requires.
                    writer.WriteElementString("time", mark.Position.UTCTime.ToString("s", new CultureInfo("en-US")) + "Z");
                    writer.WriteEndElement();
                }

                // Track
                writer.WriteStartElement("trk");
                writer.WriteElementString("name", Path.GetFileNameWithoutExtension(track.Filename));
                writer.WriteElementString("desc", "Logger: " + track.LoggerID + " Pilot: " + track.PilotID);
                writer.WriteStartElement("trkseg");
                // The first point's validity seeds the comparison, so the first segment starts
                // without a split.
                bool lastValid = track.Points[0].Valid;
                foreach (Position position in track.Points.Values)
                {
                    // When the validity flips, the open trkseg is closed and a new one starts. For
                    // example, points valid, valid, invalid, valid produce three segments.
                    if (position.Valid != lastValid)
                    {
                        writer.WriteEndElement();
                        writer.WriteStartElement("trkseg");
                    }
                    writer.WriteStartElement("trkpt");
                    writer.WriteAttributeString("lat", position.Latitude.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("lon", position.Longitude.ToString(CultureInfo.InvariantCulture));
                    double alt = Math.Round(position.GetAltitude(gpsAlt, track.AnalyzeSettings.QNH, track.GetInstrumentError(), track.LoggerType));
                    writer.WriteElementString("ele", alt.ToString());
                    writer.WriteElementString("fix", position.Valid ? "3d" : "none");
                    writer.WriteElementString("time", position.UTCTime.ToString("s",new CultureInfo("en-US")) + "Z");
                    writer.WriteEndElement();
                    lastValid = position.Valid;
                }
                // These close the last trkseg and then trk. The final WriteEndElement closes the
                // root gpx element.
                writer.WriteEndElement();
                writer.WriteEndElement();

                // End
                writer.WriteEndElement();
            }
        } // Save

    } // GpxFile
}
