/*
 * Names a QNH pressure unit for hardware loggers and writes its numeric code under the qnhunit
 * key.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class QNHUnit
    {
        public enum PressureUnit { hPa, inHg, undefined };

        private PressureUnit unit;

        private string name;

        public static QNHUnit[] GetHwList()
        {
            // Only hPa and inHg are offered; undefined has no entry here and would write 0.
            List<QNHUnit> list = new List<QNHUnit>()
            {
                new QNHUnit("hPa", PressureUnit.hPa),
                new QNHUnit("inHg", PressureUnit.inHg),
            };
            return list.ToArray();
        }

        public QNHUnit(string name, PressureUnit unit)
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
            writer.WriteLine("qnhunit={0}", this.Value.ToString());
        }

        public int Value
        {
            get
            {
                // needed only on hardware logger
                // 0 = not defined/not supported by hw, 1 = hPa, 2 = inHg
                int num = 0;
                // The two checks are independent, so an undefined unit matches neither and keeps
                // 0.
                if (unit == PressureUnit.inHg) { num = 2; }
                if (unit == PressureUnit.hPa) { num = 1; }
                return num;
            }
        }
    }
}
