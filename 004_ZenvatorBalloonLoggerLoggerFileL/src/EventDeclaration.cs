/*
 * Records one pilot's goal declaration with its UTC time, an optional declared position and a
 * local time derived from the UTC offset in AnalyzeSettings. The local time is fixed at
 * construction and changes only through Convert. GetLocalTime computes a shifted time on demand
 * without storing it. The position accessors fall back to empty text or zero when no position is
 * attached.
 */
using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class EventDeclaration
    {
        private int pid;
        private DateTime utcTime;
        private DateTime localTime;
        private int goalNo;
        private string declaredGoal;
        private string declaredAltitude;
        private Position declPosition;

        /// <summary>
        /// Declaration by a pilot during event
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="utcTime"></param>
        /// <param name="goalNo"></param>
        /// <param name="declaredGoal"></param>
        /// <param name="declaredAltitude"></param>
        /// <param name="analyzeSettings"></param>
        /// <param name="declPosition"></param>
        public EventDeclaration(int pid, DateTime utcTime, int goalNo, string declaredGoal, string declaredAltitude, AnalyzeSettings analyzeSettings, Position declPosition)
        {
            this.pid = pid;
            this.utcTime = utcTime;
            // UTCOffset is in seconds, so an offset of 7200 turns 10:00 UTC into 12:00 local.
            this.localTime = utcTime.AddSeconds(analyzeSettings.UTCOffset);
            this.goalNo = goalNo;
            this.declaredAltitude = declaredAltitude;
            this.declaredGoal = declaredGoal;
            this.declPosition = declPosition;
        }

        /// <summary>
        /// Call after the analysis settings change so LocalTime follows the new offset; nothing
        /// else updates it.
        /// </summary>
        public void Convert(AnalyzeSettings analyzeSettings)
        {
            this.localTime = utcTime.AddSeconds(analyzeSettings.UTCOffset);
        }

        public int PID
        {
            get
            {
                return pid;
            }
        }

        public DateTime UTCTime
        {
            get
            {
                return utcTime;
            }
        }

        /// <summary>
        /// Uses the given shift in seconds and leaves the stored LocalTime untouched.
        /// </summary>
        public DateTime GetLocalTime(int utcShift)
        {
            return this.utcTime.AddSeconds(utcShift);
        }

        public DateTime LocalTime
        {
            get
            {
                return localTime;
            }
        }

        public int GoalNo
        {
            get
            {
                return goalNo;
            }
        }

        public string DeclaredGoal 
        {
            get
            {
                return declaredGoal;
            }
        }

        public string DeclaredAltitude
        {
            get
            {
                return declaredAltitude;
            }
        }

        public Position DeclPosition 
        {
            get
            {
                return declPosition;
            }
        }

        public string DeclPositionCoord1
        {
            get
            {
                // A declaration without a position yields empty strings for both coordinates and
                // 0.0 for altitude instead of throwing.
                if (declPosition != null)
                {
                    return declPosition.Coord1;
                }
                return "";
            }
        }

        public string DeclPositionCoord2
        {
            get
            {
                if (declPosition != null)
                {
                    return declPosition.Coord2;
                }
                return "";
            }
        }

        public double DeclPositionAlt
        {
            get
            {
                if (declPosition != null)
                {
                    return declPosition.Altitude;
                }
                return 0.0;
            }
        }
    }
}
