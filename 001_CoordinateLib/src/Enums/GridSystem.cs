/*
 * Numbered grid and datum choices, covering UTM datums, BNG, several TM grids, degree-minute and
 * Swiss, numbered 1 to 10.
 */
namespace CoordinateLib.Enums
{
    public enum GridSystem
    {
        UTM_WGS84= 1,
        UTM_ED1950 = 2,
        UTM_AGD1966 = 3,
        BNG_OGB1936 = 4,
        TM_Swedish_SWEREF_99 = 5,
        TM_TWD67_Zone_121 = 6, // "TWD67 TM 121";
        TM_TWD97_Zone_121 = 7, // "TWD97 TM 121";
        TM_Lithuania_LKS94 = 8,
        WGS84_DM = 9,
        Swiss_CH1903 = 10
    }
}
