/*
 * Builds the outline of one pie wedge from four dependency properties, each of which triggers a
 * new measure and render when it changes. DefiningGeometry draws a line from the centre out to the
 * start angle, then an arc clockwise to the end angle, and closes back to the centre. PointAt
 * turns an angle into the matching point on the circle.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dalravia.Charts
{
    /// <summary>
    /// One slice of a pie: the wedge of the circle (Centre, Radius) from StartAngle turning
    /// clockwise by SweepAngle, in degrees from twelve o'clock. Fill and Stroke come from the
    /// palette's Style.
    /// </summary>
    public class PiePiece : Shape
    {
        public static readonly DependencyProperty CentreProperty = DependencyProperty.Register("Centre",
            typeof(Point), typeof(PiePiece),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Point Centre
        {
            get { return (Point)GetValue(CentreProperty); }
            set { SetValue(CentreProperty, value); }
        }

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius",
            typeof(double), typeof(PiePiece),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle",
            typeof(double), typeof(PiePiece),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty SweepAngleProperty = DependencyProperty.Register("SweepAngle",
            typeof(double), typeof(PiePiece),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double SweepAngle
        {
            get { return (double)GetValue(SweepAngleProperty); }
            set { SetValue(SweepAngleProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // An arc whose start and end points coincide draws nothing. A full sweep, which a
                // pie with one positive value produces, is therefore drawn as a whole ellipse
                // instead.
                if (SweepAngle >= 360.0)
                {
                    return new EllipseGeometry(Centre, Radius, Radius);
                }
                var figure = new PathFigure { StartPoint = Centre, IsClosed = true };
                figure.Segments.Add(new LineSegment(PointAt(StartAngle), true));
                // The large-arc flag must be set past 180 degrees; otherwise WPF would take the
                // shorter arc between the same two points.
                figure.Segments.Add(new ArcSegment(PointAt(StartAngle + SweepAngle), new Size(Radius, Radius), 0,
                    SweepAngle > 180.0, SweepDirection.Clockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private Point PointAt(double angle)
        {
            // Angles are measured from twelve o'clock with screen Y pointing down. 0 degrees gives
            // (Cx, Cy - R) at the top and 90 gives (Cx + R, Cy) at the right, so growing angles
            // turn clockwise.
            double radians = angle * Math.PI / 180.0;
            return new Point(Centre.X + Radius * Math.Sin(radians), Centre.Y - Radius * Math.Cos(radians));
        }
    }
}
