/*
 * Places WPF shapes from two corner coordinates with pixel snapping. A Line gets the coordinates
 * as its endpoints and is then snapped by PixelSnapper.SnapLine. Any other shape has each
 * coordinate snapped first and is positioned by Canvas.Left and Canvas.Top, with width and height
 * taken as the snapped differences. A null shape is left alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Dalravia.Charts.Primitives;


namespace Dalravia.Charts
{
    internal static class ShapeExtensions
    {
        /// <summary>
        /// A Line argument binds here rather than to the Shape overload, keeping endpoint
        /// semantics.
        /// </summary>
        internal static void SetFromPoints(this System.Windows.Shapes.Line line, double x1, double y1, double x2, double y2)
        {
            if (line != null)
            {
                line.X1 = x1;
                line.Y1 = y1;
                line.X2 = x2;
                line.Y2 = y2;

                PixelSnapper.SnapLine(line);
            }
        }

        internal static void SetFromPoints(this System.Windows.Shapes.Shape shape, double x1, double y1, double x2, double y2)
        {
            double left = PixelSnapper.SnapValue(x1);
            double right = PixelSnapper.SnapValue(x2);
            double top = PixelSnapper.SnapValue(y1);
            double bottom = PixelSnapper.SnapValue(y2);

            // left and top become Canvas.Left and Canvas.Top.
            SetFromPointAndSize(shape, left, top, right - left, bottom - top);
        }

        internal static void SetFromPointAndSize(this System.Windows.Shapes.Shape shape, double x1, double y1, double width, double height)
        {
            if (shape != null)
            {
                shape.SetValue(Canvas.LeftProperty, x1);
                shape.SetValue(Canvas.TopProperty, y1);
                shape.Width = width;
                shape.Height = height;
            }
        }
    }
}
