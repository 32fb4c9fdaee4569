/*
 * Unformatted UTM result: easting and northing doubles plus the zone.
 */
namespace CoordinateLib.Converters
{
    public struct UtmCoordinates
    {
        public double easting;
        public double northing;
        public UtmZone utm_zone;
    }
}
