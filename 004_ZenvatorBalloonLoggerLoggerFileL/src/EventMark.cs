/*
 * Ties a marker number and the point id it was logged at to its Position, and passes the
 * position's values through read-only properties. LocalTime, Altitude and the coordinate strings
 * read values that Position.Convert caches, so they keep their defaults until the track has been
 * converted.
 */
using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class EventMark
    {
        private int pid;
        private int markerNo;
        private Position position;

        public EventMark(int pid, int markerNo, Position position)
        {
            this.pid = pid;
            this.markerNo = markerNo;
            this.position = position;
        }

        public Position Position { get { return position; } }

        public int PID { get { return pid; } }

        public int MarkerNo { get { return markerNo; } }

        public DateTime UTCTime { get { return position.UTCTime; } }

        public DateTime LocalTime { get { return position.LocalTime; } }

        public double Altitude { get { return position.Altitude; } }

        public string Coord1 { get { return position.Coord1; } }

        public string Coord2 { get { return position.Coord2; } }

        public int Satellites { get { return position.Satellites; } }

        public string SatellitesString { get { return position.SatellitesString; } }
    }
}
