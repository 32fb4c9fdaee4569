/*
 * Checks flight event detection on generated tracks. A normal flight must give a takeoff, then a
 * landing at the expected points, in metres and in feet alike, and the events must match those
 * already stored on the track. A short hop is suppressed, reported through the out flag and
 * logged, unless the config keeps such events. When kept, the events carry a false-positive
 * remark.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;
using Event = Zenvator.BalloonLogger.LoggerFileLib.FlightDetector.FlightEvent;

namespace Zenvator.BalloonLogger.LoggerFileLib.Tests
{
    public class FlightDetectorTests
    {
        [Theory]
        [InlineData(AltitudeMode.AltitudeUnit.Meter)]
        [InlineData(AltitudeMode.AltitudeUnit.Feet)]
        public void DetectsTakeoffAndLanding(AltitudeMode.AltitudeUnit unit)
        {
            var mode = new AltitudeMode("", unit, AltitudeMode.AltitudeSource.BarometricQNE);
            IgcTrack t = TrackTests.Flight(TrackTests.Settings(mode));
            bool hidden;
            // Both altitude units must give the same event points, so the unit of the track does
            // not shift detection.
            List<Event> events = new FlightDetector(new FlightDetectConfig()).Run(t, out hidden);

            Assert.False(hidden);
            Assert.Equal(2, events.Count);
            Assert.Equal(Event.FlightEventCode.Takeoff, events[0].EventCode);
            // Exactly 40 points lie strictly before the takeoff position, so takeoff falls on the
            // 41st point.
            Assert.Equal(40, t.Points.Count(p => p.Value.UTCTime < events[0].Position.UTCTime));
            Assert.Equal(Event.FlightEventCode.Landing, events[1].EventCode);
            // After the descent ends at point 360, once the last 60 s are slow and calm.
            Assert.InRange(t.Points.Count(p => p.Value.UTCTime < events[1].Position.UTCTime), 361, 400);
            // Analyze ran the same detection when the track was read.
            Assert.Equal(events.Select(e => e.Position), t.FlightEvents.Select(e => e.Position));
        }

        [Fact]
        public void ShortFlightIsHiddenOrTagged()
        {
            IgcTrack t = new IgcTrack(IgcFiles.Write("hop.igc", cruise: 10), TrackTests.Settings(), true);
            bool hidden;
            // With the default config the hop's events are dropped, hidden is set, and a message
            // is added to the track.
            Assert.Empty(new FlightDetector().Run(t, out hidden));
            Assert.True(hidden);
            Assert.Contains(t.GetMessages(), m => m.MessageText.StartsWith("Hiding possible false flight events"));

            var config = new FlightDetectConfig { AddPossibleFalsePositive = true };
            // Same track and input; AddPossibleFalsePositive keeps both events and tags them
            // instead of hiding them.
            List<Event> events = new FlightDetector(config).Run(t, out hidden);
            Assert.False(hidden);
            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal("Possible False Event", e.Remark));
        }
    }
}
