using System.Windows;
using System.Windows.Controls;
using Mathematics.Linear;
using System.Windows.Shapes;

namespace Dalravia.Charts
{
    /// <summary>
    /// Represents a rectangle annotation spanning two data points.
    /// </summary>
    public class RectangleAnnotation : ShapeAnnotation
    {
        /// <summary>
        /// Only the shape differs from the base class; the two points and their rendering are
        /// handled by ShapeAnnotation.
        /// </summary>
        protected override Shape CreateShape()
        {
            return new Rectangle();
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="RectangleAnnotation"/> class.
        /// </summary>
        /// <param name="point1">The starting data point of the rectangle annotation.</param>
        /// <param name="point2">The ending data point of the rectangle annotation.</param>
        public RectangleAnnotation(IDataPoint point1, IDataPoint point2)
            : base(point1, point2)
        {

        }
    }
}
