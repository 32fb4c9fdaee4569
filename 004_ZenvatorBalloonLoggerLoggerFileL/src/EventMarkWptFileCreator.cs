/*
 * Builds a waypoint file from a track's markers, declared positions and detected takeoffs and
 * landings, adding them in that order. Altitudes use the altitude source, QNH and instrument error
 * from the track's settings, but always in feet and rounded to whole numbers. Times are shifted by
 * the configured UTC offset. CreateAndSave builds the file and writes it in one step.
 */
using System;
using Zenvator.BalloonLogger.LoggerFileLib.Ozi;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class EventMarkWptFileCreator
    {
        private Track track;

        public EventMarkWptFileCreator(Track track)
        {
            this.track = track;
        }

        public WptFile Create()
        {
            WptFile file = new WptFile();
            // Only the altitude source is taken from the settings; the unit is fixed to feet
            // whatever unit the settings use.
            AltitudeMode altMode = new AltitudeMode("", AltitudeMode.AltitudeUnit.Feet, track.AnalyzeSettings.AltitudeMode.Source);
             
            foreach (EventMark mark in track.Marks)
            {
                String name = "Mark " + mark.MarkerNo;
                // Math.Round rounds halves to even, so 1234.5 ft becomes 1234 and 1235.5 ft
                // becomes 1236.
                int altitude = (int)Math.Round(mark.Position.GetAltitude(altMode, track.AnalyzeSettings.QNH, track.GetInstrumentError(), track.LoggerType));

                Waypoint w = new Waypoint(name, mark.Position.Latitude, mark.Position.Longitude, mark.Position.GetLocalTime(track.AnalyzeSettings.UTCOffset), altitude, Waypoint.WaypointClass.Mark);
                file.AddWaypoint(w);
            }

            foreach (EventDeclaration decl in track.Declarations)
            {
                // A declaration read before any point, or without points loaded, has no position.
                if (decl.DeclPosition == null) continue;
                String name = "DeclPos " + decl.GoalNo;

                int altitude = (int)Math.Round(decl.DeclPosition.GetAltitude(altMode, track.AnalyzeSettings.QNH, track.GetInstrumentError(), track.LoggerType));

                Waypoint w = new Waypoint(name, decl.DeclPosition.Latitude, decl.DeclPosition.Longitude, decl.DeclPosition.GetLocalTime(track.AnalyzeSettings.UTCOffset), altitude, Waypoint.WaypointClass.DeclPoint);
                file.AddWaypoint(w);
            }

            // Flight events are null when detection is off, has failed or has no points, and then
            // no takeoff or landing waypoints are written.
            if (track.FlightEvents != null)
            {
                // Takeoffs and landings are numbered separately from 1. Events flagged as possibly
                // false still take a number, so a doubtful second takeoff is named "(Takeoff 2)".
                int iTakeoffCnt = 0;
                int iLandingCnt = 0;
                // The initial value is never written out, because an event only reaches
                // AddWaypoint after one of the two branches below has replaced it.
                Waypoint.WaypointClass currentClass = Waypoint.WaypointClass.Landing;

                foreach (FlightDetector.FlightEvent ev in track.FlightEvents)
                {
                    String name = "";
                    if (ev.EventCode == FlightDetector.FlightEvent.FlightEventCode.Takeoff)
                    {
                        iTakeoffCnt++;
                        name = "Takeoff " + iTakeoffCnt.ToString();
                        currentClass = ev.PossibleFalseEvent ? Waypoint.WaypointClass.TakeoffFalse : Waypoint.WaypointClass.Takeoff;
                        if (ev.PossibleFalseEvent) name = "(" + name + ")";
                    }

                    if (ev.EventCode == FlightDetector.FlightEvent.FlightEventCode.Landing)
                    {
                        iLandingCnt++;
                        name = "Landing " + iLandingCnt.ToString();
                        currentClass = ev.PossibleFalseEvent ? Waypoint.WaypointClass.LandingFalse : Waypoint.WaypointClass.Landing;
                        if (ev.PossibleFalseEvent) name = "(" + name + ")";
                    }

                    // Events other than takeoff and landing leave the name empty and produce no
                    // waypoint.
                    if (name == "") continue;
                   
                    int altitude = (int)Math.Round(ev.Position.GetAltitude(altMode, track.AnalyzeSettings.QNH, track.GetInstrumentError(), track.LoggerType));

                    Waypoint w = new Waypoint(name, ev.Position.Latitude, ev.Position.Longitude, ev.Position.GetLocalTime(track.AnalyzeSettings.UTCOffset), altitude, currentClass);
                    file.AddWaypoint(w);
                }
            }

            return file;
        }

        public void CreateAndSave(String filename)
        {
            Create().Save(filename);
        }
    }
}
