/*
 * Holds a BNG easting, northing and zone string.
 */
namespace CoordinateLib.Converters
{
    public struct BngCoordinates
    {
        public long easting;
        public long northing;
        public string bng_zone;
    }
}
