/*
 * A list of coordinate systems, plus the Version read from the XML root.
 */
using System.Collections.Generic;

namespace CoordinateLib.CoordSystems
{
    public class CoordSystemDirectory : List<CoordSystem>
    {
        public string Version { get; set; }
    }
}
