/*
 * Gives implementers a readable and replaceable IPalette through one property.
 */
namespace Dalravia.Charts.Primitives
{
    public interface IPaletteAware
    {
        IPalette Palette { get; set; }
    }
}
