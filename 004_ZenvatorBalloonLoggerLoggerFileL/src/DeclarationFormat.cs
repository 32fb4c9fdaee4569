/*
 * Describes a hardware declaration format by a display name and a digit count, and writes the
 * count under the decldigits key.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class DeclarationFormat
    {
        private int digits;

        private string name;

        public static DeclarationFormat[] GetHwList()
        {
            // Each digit count is the sum of the numbers in its name: 4/4 gives 8 and 5/4 gives 9.
            List<DeclarationFormat> list = new List<DeclarationFormat>()
            {
                new DeclarationFormat("4/4", 8),
                new DeclarationFormat("5/4", 9),
            };
            return list.ToArray();
        }

        public DeclarationFormat(string name, int digits)
        {
            this.name = name;
            this.digits = digits;
        }

        public override string ToString()
        {
            return name;
        }

        public void WriteToConfigFile(StreamWriter writer)
        {
            writer.WriteLine("decldigits={0}", digits.ToString());
        }

        /// <summary>
        /// The same count that WriteToConfigFile writes.
        /// </summary>
        public int Value
        {
            get
            {
                return digits;
            }
        }
    }
}
