namespace Dalravia.Charts
{
    /// <summary>
    /// Point containing upper and lower values, used for rendering Band data
    /// </summary>
    public class BandPoint
    {
        /// <summary>
        /// X value
        /// </summary>
        public readonly double X;

        /// <summary>
        /// Upper Y value
        /// </summary>
        public readonly double Upper;

        /// <summary>
        /// Lower Y value
        /// </summary>
        public readonly double Lower;

        /// <summary>
        /// Create a new instance of a BandPoint.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="upper"></param>
        /// <param name="lower"></param>
        public BandPoint(double x, double upper, double lower)
        {
            // Values are stored as given, with no ordering enforced between upper and lower;
            // readonly fields fix them for the point's lifetime.
            X = x;
            Upper = upper;
            Lower = lower;
        }
    }
}
