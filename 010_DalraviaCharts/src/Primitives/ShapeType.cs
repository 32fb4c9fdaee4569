/*
 * Lists six shape kinds; trailing comments record each member's implicit integer value.
 */
namespace Dalravia.Charts.Primitives
{
    public enum ShapeType
    {
        Ellipse,         // 0
        Rectangle,       // 1
        Diamond,         // 2
        Cross,           // 3
        Triangle,        // 4
        Plus,            // 5
    }
}
