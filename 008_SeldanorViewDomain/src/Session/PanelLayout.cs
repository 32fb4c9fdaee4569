using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// How a detector's values are laid out: each row holds one or more value keys, separated by ';'.
    /// </summary>
    public class PanelLayout
    {
        public int ColumnsPerRow { get; set; }
        public string DetectorKey { get; set; }
        public float FontScale { get; set; }
        public string Name { get; set; }
        public List<string> Keys { get; } = new List<string>();

        /// <summary>The value keys of all rows, in order.</summary>
        public IEnumerable<string> ExpandedKeys => Keys.SelectMany(it => (it ?? string.Empty).Split(';')).Select(it => it.Trim());
    }

    /// <summary>A detector's icon (PNG bytes).</summary>
    public class Detector
    {
        public string Key { get; set; }
        public byte[] Icon { get; set; }
    }

    /// <summary>A session stored on the base unit, with the ids of its measurements.</summary>
    public class SimpleSession
    {
        public string Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public string SensorKey { get; set; }
        public string SensorName { get; set; }
        public List<MeasurementIdentifyer> MeasurementIds { get; set; }
    }
}
