/*
 * UTM result with the zone and its coordinates as integer strings.
 */
namespace CoordinateLib.Converters
{
    public struct UtmCoordinatesFormated 
    {
        public UtmZone utm_zone;
        public string easting;
        public string northing;
    }
}
