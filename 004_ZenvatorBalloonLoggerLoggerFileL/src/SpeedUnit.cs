/*
 * Names a speed unit for hardware loggers and writes the integer code given at construction under
 * the speedunit key.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class SpeedUnit
    {
        private string name;
        private int unit;

        public static SpeedUnit[] GetHwList()
        {
            // The codes follow list position from 0 to 3 and are what WriteToConfigFile writes, so
            // km/h writes speedunit=0 and m/s writes speedunit=3.
            List<SpeedUnit> list = new List<SpeedUnit>()
            {
                new SpeedUnit("km/h", 0),
                new SpeedUnit("knots", 1),
                new SpeedUnit("mph", 2),
                new SpeedUnit("m/s", 3),
            };
            return list.ToArray();
        }

        public SpeedUnit(string name, int unit)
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
            writer.WriteLine("speedunit={0}", this.Value.ToString());
        }

        public int Value
        {
            get
            {
                return unit;
            }
        }
    }
}
