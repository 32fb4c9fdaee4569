/*
 * Annotation that uses an Ellipse as its shape, built from two data points handed to
 * ShapeAnnotation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace Dalravia.Charts
{
    public class EllipseAnnotation : ShapeAnnotation
    {
        /// <summary>
        /// Each call returns a new Ellipse.
        /// </summary>
        protected override Shape CreateShape()
        {
            return new Ellipse();
        }

        public EllipseAnnotation(IDataPoint point1, IDataPoint point2) : base(point1, point2)
        { }
    }
}
