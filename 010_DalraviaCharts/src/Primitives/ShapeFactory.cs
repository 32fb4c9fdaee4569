/*
 * Builds a new WPF Shape for each marker ShapeType, drawing the composite kinds from points on a 5
 * by 5 box. Stretch.Uniform scales each drawing to whatever size the caller gives it, so the 5
 * only fixes proportions.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Dalravia.Charts.Util;

namespace Dalravia.Charts.Primitives
{
    class ShapeFactory
    {
        internal Shape GetShape(ShapeType type)
        {
            switch (type)
            {
                case ShapeType.Ellipse: return new Ellipse();
                case ShapeType.Rectangle: return new Rectangle();
                case ShapeType.Triangle: return DrawTriangle();
                case ShapeType.Diamond: return DrawDiamond();
                case ShapeType.Plus: return DrawPlus();
                case ShapeType.Cross: return DrawCross();
                // Any enum value without a case, including one cast from an unlisted integer, ends
                // here instead of yielding null.
                default: throw new ArgumentException("Unsupported shape type found.");
            }
        }

        private Shape DrawTriangle()
        {
            // Y grows downward, so the base sits on the bottom edge and the apex at top center,
            // pointing the triangle up.
            Polygon polygon = new Polygon() { Stretch = Stretch.Uniform };
            polygon.Points.Add(new Point(0, 5));
            polygon.Points.Add(new Point(5, 5));
            polygon.Points.Add(new Point(2.5, 0));
            return polygon;
        }

        private Shape DrawDiamond()
        {
            Polygon polygon = new Polygon() { Stretch = Stretch.Uniform };
            // The four points are the midpoints of the box's sides, visited left, bottom, right,
            // top.
            polygon.Points.Add(new Point(0, 2.5));
            polygon.Points.Add(new Point(2.5, 5));
            polygon.Points.Add(new Point(5, 2.5));
            polygon.Points.Add(new Point(2.5, 0));
            return polygon;
        }

        private Shape DrawCross()
        {
            Path cross = new Path() { Stretch = Stretch.Uniform };
            PolyLineSegment crossSegment = new PolyLineSegment();
            crossSegment.Points.Add(new Point(5, 0));
            // From the top-right corner the line goes back to the center, on to bottom-right, then
            // across to top-left, so one open stroke from the start point covers both diagonals.
            crossSegment.Points.Add(new Point((5.0 / 2), (5.0 / 2)));
            crossSegment.Points.Add(new Point(5, 5));
            crossSegment.Points.Add(new Point(0, 0));
            PathFigure crossFigure = new PathFigure();
            crossFigure.IsClosed = false;
            crossFigure.IsFilled = false;
            crossFigure.StartPoint = new Point(0, 5);
            crossFigure.Segments.Add(crossSegment);
            PathGeometry crossGeometry = new PathGeometry();
            crossGeometry.Figures.Add(crossFigure);
            cross.Data = crossGeometry;
            // Bevel joins cut off the corners where the path turns sharply or doubles back,
            // instead of mitering them into points.
            cross.StrokeLineJoin = PenLineJoin.Bevel;
            return cross;
        }

        private Shape DrawPlus()
        {
            Path plus = new Path() { Stretch = Stretch.Uniform };
            PolyLineSegment plusSegment = new PolyLineSegment();
            // Starting at bottom center, the stroke runs up to top center, back to the center,
            // then from the left edge to the right edge, drawing both bars in one figure.
            plusSegment.Points.Add(new Point((5.0 / 2), 0));
            plusSegment.Points.Add(new Point((5.0 / 2), (5.0 / 2)));
            plusSegment.Points.Add(new Point(0, (5.0 / 2)));
            plusSegment.Points.Add(new Point(5, (5.0 / 2)));
            PathFigure plusFigure = new PathFigure();
            plusFigure.IsClosed = false;
            plusFigure.IsFilled = false;
            plusFigure.StartPoint = new Point((5.0 / 2), 5);
            plusFigure.Segments.Add(plusSegment);
            PathGeometry plusGeometry = new PathGeometry();
            plusGeometry.Figures.Add(plusFigure);
            plus.Data = plusGeometry;
            plus.StrokeLineJoin = PenLineJoin.Bevel;
            return plus;
        }
    }
}
