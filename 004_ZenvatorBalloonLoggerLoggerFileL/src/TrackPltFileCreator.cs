/*
 * Turns every point of a track with loaded points into a track-point file named after the log
 * file. Altitudes are in rounded feet from the configured source, and times are shifted by the UTC
 * offset. Runs of invalid points break the track into separate segments.
 */
using System;
using Zenvator.BalloonLogger.LoggerFileLib.Ozi;
using System.IO;
using CoordinateLib;


namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class TrackPltFileCreator
    {
        private Track track;

        public TrackPltFileCreator(Track track)
        {
            this.track = track;
            // Throws when no points were loaded, so a creator can't be built for such a track.
            if (track.PointsLoaded == false) throw new ArgumentException("Track didn't loaded points");
        }

        public PltFile Create()
        {
            PltFile file = new PltFile(Path.GetFileNameWithoutExtension(Path.GetFileName(track.Filename)));
            AltitudeMode altMode = new AltitudeMode("", AltitudeMode.AltitudeUnit.Feet, track.AnalyzeSettings.AltitudeMode.Source);
            // Starts true so the first point opens a segment. An invalid point sets it, and it
            // stays set until a valid point is written, so valid, invalid, valid, valid gives
            // true, true, true, false.
            bool isNextSegment = true;
            
            foreach(Position pos in track.Points.Values)
            {
                int altitude = (int)Math.Round(pos.GetAltitude(altMode, track.AnalyzeSettings.QNH, track.GetInstrumentError(), track.LoggerType));

                if (pos.Valid == false)
                {
                    isNextSegment = true;
                }
                
                TrackPoint tp = new TrackPoint(pos.Latitude, pos.Longitude, altitude, pos.GetLocalTime(track.AnalyzeSettings.UTCOffset), isNextSegment);
                
                if(pos.Valid) isNextSegment = false;

                file.AddTrackpoint(tp);
            }

            return file;
        }

        public void CreateAndSave(String filename)
        {
            Create().Save(filename);
        }
    }
}
