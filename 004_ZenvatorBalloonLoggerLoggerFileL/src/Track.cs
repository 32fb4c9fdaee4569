/*
 * Holds a loaded balloon log: points keyed by id, markers, declarations, header and logbook text,
 * signature state and logger values, plus the analysis settings that drive conversion. Analyze and
 * UpdateAnalyze first convert every position to the chosen coordinate system, altitude and local
 * time. They then compute ground speed if needed and run flight detection. GetMessages reports the
 * signature state and any mismatch between logged and local settings as a sorted message list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CoordinateLib;
using CoordinateLib.CoordSystems;
using NMEAParser = Zenvator.BalloonLogger.LoggerFileLib.NMEA.NMEAParser;
using Verifier = Zenvator.BalloonLogger.SignatureLib.Verifier;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class Track
    {
        public enum LoggerTypeEnum { BalloonCompetitionLogger, BalloonLiveSensor, BalloonLiveApp, Unknown}

        protected int pilotId;
        protected String loggerId;
        protected int pilotQNH;
        protected bool trackLoaded;
        protected bool pointsLoaded;
        protected bool groundSpeedAvailable;
        protected String filename;
        protected Verifier.SignatureState signatureState;
        protected decimal instrError;
        /// <summary>
        /// Defaults to 1; any other value adds a warning in GetMessages.
        /// </summary>
        protected int loggingInterval = 1;
        protected String version;

        protected StringBuilder header;
        protected StringBuilder logbook;

        protected List<EventMark> marks;                        // Markers into track points
        protected List<EventDeclaration> declarations;           // Landing declaration sections 
        /// <summary>
        /// Null until detection runs, and again whenever detection is disabled, fails or has no
        /// points, so callers must check for null.
        /// </summary>
        protected List<FlightDetector.FlightEvent> flightEvents;
        protected Dictionary<int, Position> points;
        protected AnalyzeSettings analyzeSettings;

        protected String flightDetectException;
        /// <summary>
        /// Set by the detector when it hides events it considers possibly false, and reported as a
        /// warning.
        /// </summary>
        protected bool flightDetectHiddenEvents;

        protected LoggerTypeEnum loggerType;

        public Track()
        {
            marks = new List<EventMark>();
            declarations = new List<EventDeclaration>();
            points = new Dictionary<int, Position>();
            flightEvents = null;
            logbook = new StringBuilder();
            header = new StringBuilder();
            // A new track starts as Invalid, so GetMessages reports a modified file until another
            // state is set.
            signatureState = Verifier.SignatureState.Invalid;
            analyzeSettings = new AnalyzeSettings();
            loggerType = LoggerTypeEnum.Unknown;
        }

        public Track(AnalyzeSettings analyzeSettings) : this()
        {
            this.analyzeSettings = analyzeSettings;
        }

        /// <summary>
        /// New settings require converting again, because every position caches altitude,
        /// coordinates and local time computed from the old settings.
        /// </summary>
        public void UpdateAnalyze(AnalyzeSettings analyzeSettings)
        {
            this.analyzeSettings = analyzeSettings;
            this.Convert();
            this.AnalyzeFlightEvents();
        }

        public void Analyze()
        {
            this.Convert();
            this.AnalyzeFlightEvents();
        }

        public void AnalyzeFlightEvents()
        {
            flightDetectException = "";
            flightDetectHiddenEvents = false;

            if (pointsLoaded && analyzeSettings.FlightDetectConfig != null && analyzeSettings.DetectFlightEvents)
            {
                // Ground speed is computed once and kept across later analyses. It runs after
                // Convert, so the altitude it passes on is the cached one.
                if (groundSpeedAvailable == false) this.CalculateGroundSpeed();
                try
                {
                    FlightDetector detector = new FlightDetector(analyzeSettings.FlightDetectConfig);
                    flightEvents = detector.Run(this, out flightDetectHiddenEvents);
                }
                catch (Exception e)
                {
                    flightDetectException = e.Message;
                    flightEvents = null;
                }
            }
            else
            {
                flightEvents = null;
            }
           
        }

        public void Convert()
        {
            // One converter serves every position, so all of them use the same coordinate system.
            Converter coordConv = new Converter(analyzeSettings.CoordSystem);

            foreach (EventMark m in marks)
            {
                m.Position.Convert(analyzeSettings, coordConv, loggerId, loggerType);
            }

            foreach (Position p in points.Values)
            {
                p.Convert(analyzeSettings, coordConv, loggerId, loggerType);
            }

            foreach (EventDeclaration ed in declarations)
            {
                ed.Convert(analyzeSettings);
                // A declaration read before any point, or without points loaded, has no position.
                if (ed.DeclPosition != null) ed.DeclPosition.Convert(analyzeSettings, coordConv, loggerId, loggerType);
            }
        }

        public AnalyzeMessageList GetMessages()
        {
            AnalyzeMessageList msgs = new AnalyzeMessageList();

            // Exactly one signature message is always added. Any state other than Ok, Old or None,
            // including the default Invalid, is reported as a modified file.
            if (signatureState == Verifier.SignatureState.Ok)
            {
                msgs.Add(new AnalyzeMessageItem("Signature ok", AnalyzeMessageType.Ok));
            }
            else if (signatureState == Verifier.SignatureState.Old)
            {
                msgs.Add(new AnalyzeMessageItem("Signature revoked - Correctly signed, but with an old key!", AnalyzeMessageType.Warning));
            }
            else if (signatureState == Verifier.SignatureState.None)
            {
                msgs.Add(new AnalyzeMessageItem("No signature found!", AnalyzeMessageType.Error));
            }
            else
            {
                msgs.Add(new AnalyzeMessageItem("Signature invalid - File modified!", AnalyzeMessageType.Error));
            }

            // This only produces a warning; altitudes are still computed with the settings' QNH,
            // not the pilot's.
            if (pilotQNH != analyzeSettings.QNH)
            {
                msgs.Add(new AnalyzeMessageItem("QNH does not match. Pilot QNH: " + pilotQNH.ToString(), AnalyzeMessageType.Warning));
            }

            if (loggingInterval != 1)
            {
                msgs.Add(new AnalyzeMessageItem("Interval is not 1sec. PID only indicative!", AnalyzeMessageType.Warning));
            }

            // Compares the correction stored on the device with the one looked up for this logger
            // id in the local file, which is zero when no entry exists.
            if (instrError != GetInstrumentError())
            {
                msgs.Add(new AnalyzeMessageItem("Instrument error on device doesn't match! device=" + instrError.ToString("0.0") + "m local=" + GetInstrumentError().ToString("0.0") + "m", AnalyzeMessageType.Warning));
            }

            if (flightDetectException != "")
            {
                msgs.Add(new AnalyzeMessageItem(flightDetectException, AnalyzeMessageType.Warning));
            }

            if (flightDetectHiddenEvents)
            {
                msgs.Add(new AnalyzeMessageItem("Hiding possible false flight events. Check takeoff and landing manually.", AnalyzeMessageType.Warning));
            }

            // Sorting puts Ok messages first, then warnings, then errors.
            msgs.Sort();

            return msgs;
        }

        public List<EventMark> Marks { get { return this.marks; } }

        public List<EventDeclaration> Declarations { get { return this.declarations; } }

        public int PilotID { get { return pilotId; } }

        public int PilotQNH { get { return pilotQNH; } }

        public String LoggerID { get { return loggerId; } }

        public int LoggingInterval { get { return loggingInterval; } }

        public bool TrackLoaded { get { return trackLoaded; } }

        public Verifier.SignatureState SignatureState { get { return signatureState; } }

        public String Version { get { return version; } }

        public decimal InstrumentError { get { return instrError; } }

        public String Header { get { return header.ToString(); } }

        public String Logbook { get { return logbook.ToString(); } }

        public String Filename { get { return filename; } }

        public AnalyzeSettings AnalyzeSettings { get { return analyzeSettings; } }

        public Dictionary<int, Position> Points { get { return points; } }

        public bool PointsLoaded { get { return pointsLoaded; } }

        public LoggerTypeEnum LoggerType { get { return loggerType; } }

        /// <summary>
        /// Zero when the logger id is null or missing from the loaded file.
        /// </summary>
        public decimal GetInstrumentError()
        {
            return analyzeSettings.InstrError.GetInstrumentError(this.LoggerID);
        }

        public void CalculateGroundSpeed()
        {
            // UTM on WGS84 gives eastings and northings in metres, so a distance within one zone
            // follows from plain Pythagoras.
            Converter coordConv = new Converter(CoordSystem.CreateUtmWGS84());

            bool validLastPos = false;
            // The zeroed values are never used in a distance, because validLastPos guards the
            // subtraction.
            CoordinatesNumericData lastUtm = new CoordinatesNumericData() { NumericZone = 0, Sign = "", Zone = "", Easting = 0, Northing = 0 };
            DateTime lastTime = DateTime.Now;
            double lastSpeedKmh = 0;
            // Returns before any work when speeds already exist, so a second call keeps the
            // earlier smoothed values.
            if (groundSpeedAvailable) return;

            // Points are visited in the dictionary's enumeration order, and each speed is measured
            // from the previously visited point.
            foreach (int pid in points.Keys)
            {
                double speed = 0;
                CoordinatesNumericData currentUtm = new CoordinatesNumericData() { NumericZone = 0, Sign = "", Zone = "", Easting = 0, Northing = 0 };
                Position p = points[pid];
                // Invalid points get speed 0. The first valid point after an invalid one also gets
                // 0, because it has no valid predecessor.
                if (p.Valid)
                {
                    currentUtm = coordConv.ConvertNumeric(p.Latitude, p.Longitude, p.Altitude, null);
                }
                if (validLastPos && p.Valid)
                {
                    // Eastings and northings from different zones can't be subtracted, so the
                    // previous speed is carried over at a zone change.
                    if (currentUtm.Zone != lastUtm.Zone)
                    {
                        speed = lastSpeedKmh;
                    }
                    else
                    {
                        double dn = currentUtm.Northing - lastUtm.Northing;
                        double de = currentUtm.Easting - lastUtm.Easting;
                        double dm = Math.Sqrt((dn * dn) + (de * de));
                        double dt = (p.UTCTime - lastTime).TotalSeconds;

                        // Two points with the same time give 0/0 = NaN, or infinity for a
                        // positive distance, and reuse the previous speed. For example, 10 m in
                        // 1 s gives 36 km/h.
                        speed = (dm / dt) * 3.6;//m/s tp km/h

                        if (double.IsNaN(speed) || double.IsInfinity(speed))
                        {
                            speed = lastSpeedKmh;
                        }
                    }
                }

                p.GroundSpeed_kmh = speed;

                lastTime = p.UTCTime;
                validLastPos = p.Valid;
                lastUtm = currentUtm;
                lastSpeedKmh = speed;
            }

            // Filter speed values
            Queue<double> speedQueue = new Queue<double>();
            // This is a five-point centred moving average: the speeds of points 0 to 4 are
            // averaged into point 2, then 1 to 5 into point 3, and so on. For example, 10, 20, 30,
            // 40 and 50 give 30. The first two and the last two points keep their raw speeds.
            Queue<int> pidQueue = new Queue<int>();
            int i = 0;
            foreach (int pid in points.Keys)
            {
                Position p = points[pid];
                // Each speed is enqueued before its point is overwritten, so every average uses
                // raw speeds, not earlier averages.
                speedQueue.Enqueue(p.GroundSpeed_kmh);

                // The id queue lags the speed queue by two, so the id dequeued below is the middle
                // one of the five speeds.
                if (i >= 2)
                {
                    pidQueue.Enqueue(pid);
                }

                if (i >= 4)
                {
                    int wPid = pidQueue.Dequeue();
                    double avSpeed = speedQueue.Average();
                    speedQueue.Dequeue();
                    points[wPid].GroundSpeed_kmh = avSpeed;
                }
                i++;
            }

            groundSpeedAvailable = true;
        }

        public bool GroundSpeedAvailable { get { return groundSpeedAvailable; } }

        public List<FlightDetector.FlightEvent> FlightEvents { get { return flightEvents; } }
    }
}
