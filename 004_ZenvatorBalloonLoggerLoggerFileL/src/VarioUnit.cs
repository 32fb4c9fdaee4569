/*
 * Pairs a display name with a numeric vario unit code and writes that code to a configuration file
 * as a variounit line. GetHwList offers the two supported units: m/s as 0 and ft/min as 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class VarioUnit
    {
        private String name;
        private int unit;

        public static VarioUnit[] GetHwList()
        {
            List<VarioUnit> list = new List<VarioUnit>() {
                new VarioUnit("m/s", 0),
                new VarioUnit("ft/min", 1)
            };

            return list.ToArray();
        }

        public VarioUnit(String name, int unit)
        {
            this.name = name;
            this.unit = unit;
        }

        public override string ToString()
        {
            return name;
        }

        public void WriteToConfigFile(StreamWriter writer)
        {
            // Writes the code, not the name, so ft/min produces "variounit=1".
            writer.WriteLine("variounit={0}", Value.ToString());
        }

        public int Value { get { return unit; } }
    }
}
