/*
 * Tests CoordinateLib's conversions against the systems that CoordSystemsParser.Parse returns
 * without a file argument, picked by name. The theory converts one WGS84 position per row and
 * compares both text lines exactly; for grid systems it also checks the numeric easting and
 * northing to within half a metre. Separate facts check the Swiss converter directly, the printing
 * of datum transformation parameters and the placeholder output for an invalid fix.
 */
using System.Linq;
using CoordinateLib;
using CoordinateLib.CoordSystems;
using Xunit;

namespace CoordinateLib.Tests
{
    public class ConverterTests
    {
        private static CoordSystem System(string name)
        {
            // Single fails the test if the name is missing or listed twice, so a renamed or
            // duplicated system shows up here.
            return new CoordSystemsParser().Parse().Single(s => s.Name == name);
        }

        // Expected values: the published transverse Mercator series (Krueger), the OS Helmert
        // WGS84 -> OSGB36 shift, and swisstopo's example of the approximate CH1903 formula.
        [Theory]
        [InlineData("UTM WGS84", 46.944, 7.4375, "32T 381086", "5200125", 381086.96, 5200125.96)]
        [InlineData("UTM WGS84", 81.0, -20.0, "27X 517463", "8993354", 517463.52, 8993354.88)]
        [InlineData("British National Grid (OSGB36)", 52.6575703, 1.7179215, "TG 51538", "13138", 51538.0, 13138.0)]
        [InlineData("Swiss CH1903", 46.0441306, 8.7304972, "SUI 699999", "099999", 699999.0, 99999.0)]
        [InlineData("SWEREF 99 TM", 65.8, 24.1, "E 00915084", "N 07327768", 915084.45, 7327768.61)]
        [InlineData("WGS84 degrees and minutes", 46.0441306, 8.7304972, "E  8°43.8298", "N 46°02.6478", null, null)]
        public void ConvertsWgs84IntoEachSystemOfTheFile(string name, double lat, double lon, string line1, string line2, double? easting, double? northing)
        {
            var converter = new Converter(System(name));

            var text = converter.Convert(lat, lon);
            Assert.Equal(line1, text.ZoneLine1);
            Assert.Equal(line2, text.Line2);
            // Rows with a null easting are lat/long systems, which have no numeric form to check.
            if (easting.HasValue)
            {
                var numeric = converter.ConvertNumeric(lat, lon);
                // The check allows half a metre either side, so an expected 381086.96 accepts any
                // easting from 381086.46 to 381087.46.
                Assert.InRange(numeric.Easting, easting.Value - 0.5, easting.Value + 0.5);
                Assert.InRange(numeric.Northing, northing.Value - 0.5, northing.Value + 0.5);
            }
        }

        [Fact]
        public void SwissConverterGivesEastAsEasting()
        {
            // Bern's old observatory is the origin of the Swiss grid: E 600000, N 200000.
            var swiss = new CoordinateLib.Converters.SwissConverter().Convert(46.9511, 7.4386);

            Assert.InRange(swiss.Easting, 599990, 600010);
            Assert.InRange(swiss.Northing, 199990, 200010);
        }

        [Fact]
        public void HelmertParametersArePrintedAsGiven()
        {
            // The file gives the scale as -20.4894 ppm.
            Assert.EndsWith(",0.1502,0.2470,0.8421,-20.4894", System("British National Grid (OSGB36)").CoordDattransParams.ToString());
        }

        [Fact]
        public void InvalidFixGivesPlaceholderLines()
        {
            // The test expects fixed placeholder lines rather than the position when the last
            // argument is false.
            var text = new Converter(System("UTM WGS84")).Convert(46.944, 7.4375, null, false);

            Assert.Equal("N00000000", text.ZoneLine1);
            Assert.Equal("E00000000", text.Line2);
        }
    }
}
