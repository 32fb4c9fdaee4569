/*
 * UTM zone number with its latitude band letter, for example 32 and 'U'.
 */
namespace CoordinateLib.Converters
{
    public struct UtmZone
    {
        public int zone;
        public char nzone;
    }
}
