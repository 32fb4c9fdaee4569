namespace Dalravia.Charts
{
    /// <summary>
    /// A point in a cartesian coordinate system, with double precision
    /// </summary>
    public class CartesianPoint
    {
        /// <summary>
        /// X co-ordinate
        /// </summary>
        public readonly double X;

        /// <summary>
        /// Y co-ordinate
        /// </summary>
        public readonly double Y;

        /// <summary>
        /// Create a new cartesian point
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public CartesianPoint(double x, double y)
        {
            // Readonly fields fix both coordinates at construction, so a shared point cannot be
            // altered by another holder.
            X = x;
            Y = y;
        }
    }
}
