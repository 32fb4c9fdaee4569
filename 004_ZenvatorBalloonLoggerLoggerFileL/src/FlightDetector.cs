/*
 * Scans a track logged at one-second intervals and reports takeoff and landing events. Points are
 * visited in key order and added to a sliding history of at most 60 points. At each point the
 * recent window is checked for takeoff signs (sustained speed or climb, or a large altitude gain)
 * and for landing signs (small altitude spread with low speed and vario). A flag tracks whether
 * the balloon is airborne, so events alternate between takeoff and landing. Events closer together
 * than the configured intervals are tagged as possibly false and, unless the configuration keeps
 * them, removed at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoordinateLib;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Takeoff detection for logger track
    /// </summary>
    public class FlightDetector
    {
        /// <summary>
        /// Represents logging event like takeoff and landing
        /// </summary>
        public class FlightEvent
        {
            /// <summary>
            /// Type of event
            /// </summary>
            public enum FlightEventCode : int { Takeoff = 0, Landing = 1 };

            private FlightEventCode eventCode;
            private PositionVario position;
            private bool possibleFalseEvent;
            
            public FlightEvent(FlightEventCode eventCode, PositionVario p)
            {
                this.eventCode = eventCode;
                position = p;
            }

            /// <summary>
            /// Returns the position's local time, while the interval checks in Run compare UTCTime.
            /// </summary>
            public DateTime DateTime
            {
                get
                {
                    return position.LocalTime;
                }
            }

            public bool PossibleFalseEvent
            {
                get
                {
                    return possibleFalseEvent;
                }
                set
                {
                    possibleFalseEvent = value;
                }
            }

            public string EventCodeString
            {
                get
                {
                    switch (eventCode)
                    {
                        case FlightEventCode.Takeoff: { return "Takeoff"; }
                        case FlightEventCode.Landing: { return "Landing"; }
                        default: { return ""; }
                    }
                }
            }

            public FlightEventCode EventCode 
            { 
                get 
                { 
                    return eventCode; 
                } 
            }

            public Position Position
            {
                get
                {
                    return position;
                }
            }

            public string Coord1
            {
                get
                {
                    return position.Coord1;
                }
            }

            public string Coord2
            {
                get
                {
                    return position.Coord2;
                }
            }

            public double Altitude
            {
                get
                {
                    return position.Altitude;
                }
            }

            /// <summary>
            /// Text is set only for events tagged as possibly false.
            /// </summary>
            public string Remark
            {
                get
                {
                    if (possibleFalseEvent)
                    {
                        return "Possible False Event";
                    }
                    return "";
                }
            }
        }
        
        private FlightDetectConfig config;
        
        /// <summary>
        /// Constructs <see cref="FlightDetector"/> object. 
        /// Default values for takeoff and landing detection parameter.
        /// </summary>
        public FlightDetector()
            : this(new FlightDetectConfig())
        {

        }

        /// <summary>
        /// Constructs <see cref="FlightDetector"/> object. 
        /// Uses the given takeoff and landing detection parameter.
        /// </summary>
        public FlightDetector(FlightDetectConfig config)
        {
            // The config object is kept by reference, so later changes to it affect following Run
            // calls.
            this.config = config;
        }
        
        /// <summary>
        /// Takeoff and landing algorithmus for 1 second logging interval
        /// </summary>
        /// <param name="t"></param>
        /// <param name="hiddenEvents">Events are merged/hidden because intervals are too short</param>
        /// <returns></returns>
        public List<FlightEvent> Run(Track t, out bool hiddenEvents)
        {
            // True between an emitted takeoff and its landing; it decides which of the two events
            // may be created next.
            bool takeoffDetected = false;
            List<FlightEvent> eventList = new List<FlightEvent>();

            // The window sizes below count points, so they equal seconds only at one-second
            // logging.
            if (t.LoggingInterval != 1)
            {
                throw new ArgumentException("Takeoff detection requires 1s interval");
            }

            // Position.Altitude is in the display unit (feet when chosen), so the metre thresholds
            // are converted to that unit.
            double takeOffAlt = t.AnalyzeSettings.AltitudeMode.ConvertFromMeter(config.TakeOffAlt_m);
            double landingAlt = t.AnalyzeSettings.AltitudeMode.ConvertFromMeter(config.LandingAlt_m);
            List<PositionVario> history = new List<PositionVario>();
            foreach (int timeCode in t.Points.Keys)
            {
                // Stops the whole run at the first point without vario data, and no events are
                // returned.
                if (!(t.Points[timeCode] is PositionVario))
                {
                    throw new ArgumentException("Takeoff detection needs logger track with vario");
                }
                PositionVario pos = (PositionVario)t.Points[timeCode];
                history.Add(pos);
                // history never holds more than 60 points, because the oldest one is dropped once
                // the array reaches 60. So posArr is at most 60 long, and the 60-point windows
                // cover all of it.
                PositionVario[] posArr = history.ToArray();

                bool takeoffCriteriaMet = false;
                // Landing starts as met and only the checks below clear it. With fewer than 30
                // points it stays true, which blocks any takeoff until 30 points are available.
                bool landingCriteriaMet = true;

                PositionVario takeoffPos = null;
                PositionVario landingPos = null;

                //
                // review last 5 sec for launch events
                //
                if (posArr.Length >= 5)
                {
                    bool speedOk = true; 
                    bool varioOk = true;
                    for (int i = posArr.Length-5; i<posArr.Length; i++)
                    {
                        // NaN compares false with every number, so without this test an unknown
                        // speed would pass the threshold check below.
                        if ( double.IsNaN(posArr[i].GroundSpeed_kmh) ) 
                        {
                            speedOk = false;
                        }
                        if (posArr[i].GroundSpeed_kmh < config.TakeOffSpeed_kmh)
                        {
                            speedOk = false;
                        }
                        if(posArr[i].VarioMeterSecond < config.TakeOffVario_ms)
                        {
                            varioOk = false;
                        }
                    }
                    // Either all five speeds reach TakeOffSpeed_kmh (10 km/h by default) or all
                    // five vario values reach TakeOffVario_ms (1 m/s by default). One point below
                    // the threshold breaks that series.
                    if (varioOk || speedOk)
                    {
                        takeoffCriteriaMet = true;
                    }

                    // The default takeoff point is the oldest of the five points.
                    takeoffPos = posArr[posArr.Length - 5];

                    //
                    // review last 60 sec for launch altitude event time
                    //
                    double lastAlt = posArr[posArr.Length-1].Altitude;

                    int startIndex = posArr.Length - 60;
                    // Early in the track, the search starts at the first point.
                    if (startIndex < 0) { startIndex = 0; }

                    // Walks backwards from the point before the newest, so the takeoff point is
                    // the most recent one lying more than takeOffAlt below the current altitude.
                    // Example with the 30 m default: current altitude is 530 m, the latest earlier
                    // point is at 505 m and the one before it at 495 m. 505 is only 25 m below,
                    // 495 is 35 m below, so the 495 m point becomes takeoffPos.
                    for (int i = posArr.Length - 2; i >= startIndex; i--)
                    {
                        if (lastAlt - posArr[i].Altitude > takeOffAlt)
                        {
                            takeoffPos = posArr[i];
                            takeoffCriteriaMet = true;
                            break;
                        }
                    }
                }

                //
                // review last 30 sec for landing altitude difference
                //
                if (posArr.Length >= 30)
                {
                    // Starting min and max at the newest altitude is valid because that point also
                    // lies inside the 30-point window.
                    double min = posArr[posArr.Length - 1].Altitude;
                    double max = posArr[posArr.Length - 1].Altitude;
                    for (int i = posArr.Length - 30; i < posArr.Length; i++)
                    {
                        if (posArr[i].Altitude < min)
                        {
                            min = posArr[i].Altitude;
                        }
                        if (posArr[i].Altitude > max)
                        {
                            max = posArr[i].Altitude;
                        }
                    }

                    // With the default LandingAlt_m of 3 m, a spread of 2.5 m keeps landing
                    // possible and picks the window's oldest point, while a 3 m spread rules
                    // landing out.
                    if (max - min >= landingAlt)
                    {
                        landingCriteriaMet = false;
                    }
                    else
                    {
                        landingPos = posArr[posArr.Length - 30];
                    }
                }

                //
                // review last 1 minute for landing changes 
                //
                if (posArr.Length >= 60)
                {
                    bool speedOk = true;
                    bool varioOk = true;

                    // All 60 points must stay below both LandingSpeed_kmh and LandingVario_ms; a
                    // single point at or above either cancels landing.
                    for (int i = posArr.Length - 60; i < posArr.Length; i++)
                    {
                        if (posArr[i].GroundSpeed_kmh >= config.LandingSpeed_kmh)
                        {
                            speedOk = false;
                        }
                        if (posArr[i].VarioMeterSecond >= config.LandingVario_ms)
                        {
                            varioOk = false;
                        }
                    }
                    if (speedOk == false || varioOk == false)
                    {
                        landingCriteriaMet = false;
                    }
                    else
                    {
                        // Keeps the landing point already chosen by the 30-point altitude check,
                        // if there is one.
                        if (landingPos == null)
                        {
                            landingPos = posArr[posArr.Length - 60];
                        }
                    }

                    // Removal happens after posArr was copied, so the next point again sees up to
                    // 60 entries.
                    history.RemoveAt(0);
                }

                //
                // create takeoff and landing event
                //
                if (takeoffDetected && landingCriteriaMet)
                {
                    // While airborne, only the landing test matters at each point.
                    takeoffDetected = false;
                    FlightEvent flEvent = new FlightEvent(FlightEvent.FlightEventCode.Landing, landingPos);
                    if (eventList.Count > 0)
                    {
                        // A landing less than TagShortFlightInterval_s after the previous event
                        // (the takeoff) tags both events. With the default 240 s, a 3-minute
                        // flight is tagged.
                        if ((landingPos.UTCTime - eventList.Last().Position.UTCTime).TotalSeconds < config.TagShortFlightInterval_s)
                        {
                            eventList.Last().PossibleFalseEvent = true;
                            flEvent.PossibleFalseEvent = true;
                        }
                    }
                    eventList.Add(flEvent);
                }
                else if ((!takeoffDetected) && takeoffCriteriaMet && (!landingCriteriaMet))
                {
                    // A takeoff needs the takeoff signs and also the absence of landing signs, so
                    // a window that still looks landed produces no takeoff.
                    takeoffDetected = true;
                    FlightEvent flEvent = new FlightEvent(FlightEvent.FlightEventCode.Takeoff, takeoffPos);
                    if (eventList.Count > 0)
                    {
                        // A takeoff less than TagShortLandingInterval_s after the previous landing
                        // tags that landing and this takeoff.
                        if ((takeoffPos.UTCTime - eventList.Last().Position.UTCTime).TotalSeconds < config.TagShortLandingInterval_s)
                        {
                            eventList.Last().PossibleFalseEvent = true;
                            flEvent.PossibleFalseEvent = true;
                        }
                    }
                    eventList.Add(flEvent);
                }
            }

            hiddenEvents = false;
            if (!config.AddPossibleFalsePositive)
            {
                List<FlightEvent> temp = RemovePossibleFalseEvents(eventList);
                // hiddenEvents is true only when removal dropped at least one event; it stays
                // false when possible false events are kept.
                hiddenEvents = (eventList.Count == temp.Count) ? false : true;
                eventList = temp;
            }
            return eventList;
        }

        /// <summary>
        /// Removes all events tagged as possible false positive
        /// </summary>
        /// <param name="eventList"></param>
        /// <returns></returns>
        public List<FlightEvent> RemovePossibleFalseEvents(List<FlightEvent> eventList)
        {
            // Keeps the original order and leaves the input list unchanged.
            List<FlightEvent> temp = new List<FlightEvent>();
            foreach (FlightEvent item in eventList)
            {
                if (!item.PossibleFalseEvent)
                {
                    temp.Add(item);
                }
            }
            return temp;
        }
    }
}
