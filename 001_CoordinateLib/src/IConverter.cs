/*
 * Contract for converters: text-line output with a validity flag, or numeric output without one.
 */
namespace CoordinateLib
{
    public interface IConverter
    {
        CoordinatesData Convert(double latitude, double longitude, double altitude = 0.00, bool is_valid = true);
        CoordinatesNumericData ConvertNumeric(double latitude, double longitude, double altitude = 0.00);
    }
}
