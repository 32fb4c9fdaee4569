namespace Dalravia.Charts
{
    using System.Windows.Media;

    /// <summary>
    /// Contains two geometries that determine a boundary
    /// </summary>
    public struct BandGeometries
    {
        public PathGeometry Upper;

        public PathGeometry Lower;
    }
}
