/*
 * Named grid families: latitude/longitude, UTM, Swiss, BNG and user TM.
 */
namespace CoordinateLib.Enums
{
    public enum GridSys
    {
        LATLONG,
        UTM,
        SWISS,
        BNG,
        USER_TM
    }
}
